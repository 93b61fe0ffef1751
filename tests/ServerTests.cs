/*
 * Exercises the HTTP server end to end through an HttpClient on the test port. It covers storing,
 * reading and deleting objects, and the answers to an unsupported method and to a failing write.
 * Both tests call Start, which returns at once after the first call, so they share one listener
 * and one data store.
 */
using MelviVex.Server.Properties;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace MelviVex.Server.Tests
{
  public class ServerTests
  {
    [Fact]
    public async Task StoresReturnsAndDeletesObjects()
    {
      HttpServer.Start();
      var http = new HttpClient { BaseAddress = new System.Uri($"http://localhost:{Settings.Default.ListenPort}") };

      Assert.Equal(HttpStatusCode.Created, (await http.PutAsync("/box/one", new StringContent("first"))).StatusCode);
      Assert.Equal(HttpStatusCode.Created, (await http.PutAsync("/box/two", new StringContent("second"))).StatusCode);
      Assert.Equal("first", await http.GetStringAsync("/box/one"));
      Assert.Equal("second", await http.GetStringAsync("/box/two"));

      Assert.Equal(HttpStatusCode.NoContent, (await http.DeleteAsync("/box/one")).StatusCode);
      Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync("/box/one")).StatusCode);
      // Deleting again once the file is gone answers 404 rather than 204.
      Assert.Equal(HttpStatusCode.NotFound, (await http.DeleteAsync("/box/one")).StatusCode);
      Assert.Equal("second", await http.GetStringAsync("/box/two"));
    }

    [Fact]
    public async Task RefusalsAndFailuresLeaveTheServerRunning()
    {
      HttpServer.Start();
      var http = new HttpClient { BaseAddress = new System.Uri($"http://localhost:{Settings.Default.ListenPort}") };

      Assert.Equal(HttpStatusCode.MethodNotAllowed, (await http.PostAsync("/box/two", new StringContent("x"))).StatusCode);
      Assert.Equal(HttpStatusCode.Created, (await http.PutAsync("/crate/file", new StringContent("x"))).StatusCode);
      // /crate/file is now a file, so a PUT below it fails while creating the folder and the
      // server answers 500. The GET that follows shows the listener kept serving and the file was
      // left as it was.
      Assert.Equal(HttpStatusCode.InternalServerError, (await http.PutAsync("/crate/file/inner", new StringContent("y"))).StatusCode);
      Assert.Equal("x", await http.GetStringAsync("/crate/file"));
    }
  }
}
