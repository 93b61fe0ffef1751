/*
 * Tests the registration client against a local Python registration site that each test starts on
 * a free port. The constructor finds the stubs folder by walking up from the test binaries, points
 * REGISTRATION_SITE at the new process and waits for its port to accept connections. Dispose kills
 * the process and clears the variable, so the default address applies again.
 */
using Fenbenix.Registration;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using UpdateVersion = Fenbenix.Registration.Updates.Version;

namespace MelviVex.Server.Tests
{
  /// <summary>
  /// The update and subscription checks against the registration site's stand-in in stubs/.
  /// </summary>
  public sealed class RegistrationTests : IDisposable
  {
    readonly Process mSite;

    public RegistrationTests()
    {
      var port = TestSetup.FreePort();
      var root = new DirectoryInfo(AppContext.BaseDirectory);
      // Walks up from the output folder until it reaches one that contains stubs.
      while (!Directory.Exists(Path.Combine(root.FullName, "stubs")))
        root = root.Parent;

      // Channel 0 is given three versions and channel 1 one. The update test expects 1.10.0 for
      // channel 0, above 1.9.0, which a plain text comparison would not choose.
      mSite = Process.Start("python3", $"{Path.Combine(root.FullName, "stubs", "registration_site.py")} {port} 0=1.9.0 0=1.10.0 0=1.2.0 1=2.0.0");
      Environment.SetEnvironmentVariable("REGISTRATION_SITE", $"http://localhost:{port}");

      // Tries up to 100 times at 100 ms intervals, about ten seconds, for a TCP connection. If
      // none succeeds the loop simply ends, and the tests then fail on their requests.
      for (var tries = 0; tries < 100; tries++)
      {
        try
        {
          new TcpClient("localhost", port).Dispose();
          break;
        }
        catch (SocketException)
        {
          Thread.Sleep(100);
        }
      }
    }

    public void Dispose()
    {
      mSite.Kill();
      Environment.SetEnvironmentVariable("REGISTRATION_SITE", null);
    }

    [Fact]
    public async Task UpdateCheckGetsTheChannelsNewestVersion()
    {
      var client = new FenbenixRestClient();

      var latest = await client.GetUpdateAsync(new VersionRestData { Type = (int)UpdateVersion.Latest(), Time = DateTimeOffset.UtcNow });
      Assert.True(latest.Succeeded);
      Assert.Equal("FENBENIX_GUI_1.10.0", latest.Content.Fenbenix_Verstion);
      Assert.False(latest.Content.Valid);

      var canary = await client.GetUpdateAsync(new VersionRestData { Type = (int)UpdateVersion.Canary(), Time = DateTimeOffset.UtcNow });
      Assert.Equal("FENBENIX_GUI_2.0.0", canary.Content.Fenbenix_Verstion);
    }

    [Fact]
    public async Task SubscriptionIsRefused()
    {
      var client = new FenbenixRestClient();
      var sub = new SubscriptionRestData { Username = "admin", Time = DateTimeOffset.UtcNow };

      Assert.False((await client.GetSubscriptionAsync(sub)).Succeeded);
      Assert.False((await client.RenewSubscriptionAsync(sub)).Succeeded);
    }

    [Fact]
    public async Task UnreachableSiteIsNotSucceeded()
    {
      // A port that FreePort has just released has no listener, so the request fails and the
      // client reports Succeeded false instead of throwing. Dispose still resets the variable
      // afterwards.
      Environment.SetEnvironmentVariable("REGISTRATION_SITE", $"http://localhost:{TestSetup.FreePort()}");

      var response = await new FenbenixRestClient().GetUpdateAsync(new VersionRestData());
      Assert.False(response.Succeeded);
    }
  }
}
