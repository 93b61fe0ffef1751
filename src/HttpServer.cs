/*
 * Runs a local HTTP listener that hands every request to a SwiftHandler and logs the result. It
 * also holds the command that unlocks the admin account and then starts that listener. Serve loops
 * on a background task, copying each request's method, path and body into a SwiftRequest and
 * writing the returned status and body back. Start is guarded by a static field, so repeated
 * unlocks, and the tests, share one listener for the life of the process.
 */
using Fenbenix.Logging;
using MelviVex.Engine;
using MelviVex.Server.Properties;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace MelviVex.Server
{
  public static class Browser
  {
    public enum Path
    {
      External = 0,
      Internal = 1,
      Install = 2,
    }

    /// <summary>
    /// How the program was started, read from its command line.
    /// </summary>
    public static Path ExecutionStartedFrom
    {
      get
      {
        var args = Environment.GetCommandLineArgs();

        // --install wins when both --install and --internal are given.
        if (args.Contains("--install"))
          return Path.Install;

        return args.Contains("--internal") ? Path.Internal : Path.External;
      }
    }
  }

  public class SwiftRequest
  {
    public string Method { get; set; }

    public string Path { get; set; }

    public byte[] Body { get; set; }
  }

  public class SwiftResponse
  {
    public SwiftResponse(int status, byte[] body = null)
    {
      Status = status;
      Body = body ?? Array.Empty<byte>();
    }

    public int Status { get; }

    public byte[] Body { get; }
  }

  public static class HttpServer
  {
    static readonly Logger Log = AppLog.Default.SetSource("HttpServer");

    static HttpListener mListener;

    /// <summary>
    /// Listens on the configured port; a second call leaves the running listener as it is.
    /// </summary>
    public static void Start()
    {
      if (mListener != null)
        return;

      mListener = new HttpListener();
      // Binds localhost only, on the port read from Settings at this moment. A later change to
      // ListenPort does not move a listener that is already running.
      mListener.Prefixes.Add($"http://localhost:{Settings.Default.ListenPort}/");
      mListener.Start();
      Log.Info($"Listening on port {Settings.Default.ListenPort}");

      var handler = new SwiftHandler();
      // Serve runs unawaited on the thread pool, so Start returns as soon as the listener is
      // listening.
      Task.Run(() => Serve(handler));
    }

    static async Task Serve(ISwiftHandler handler)
    {
      while (true)
      {
        var context = await mListener.GetContextAsync();
        var body = new MemoryStream();
        // The whole request body is buffered in memory before the handler sees it.
        await context.Request.InputStream.CopyToAsync(body);

        var request = new SwiftRequest { Method = context.Request.HttpMethod, Path = context.Request.Url.AbsolutePath, Body = body.ToArray() };
        SwiftResponse response;

        try
        {
          response = await handler.Process(request);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
          // IO and access errors, such as a PUT below a path that is already a file, become a 500
          // and the loop keeps serving. Any other exception leaves Serve and ends the loop.
          response = new SwiftResponse(500);
        }

        Log.Info($"{request.Method} {request.Path} {response.Status}");

        context.Response.StatusCode = response.Status;
        await context.Response.OutputStream.WriteAsync(response.Body);
        context.Response.Close();
      }
    }
  }
}

namespace MelviVex.Server.Commands
{
  public static class UnlockCommands
  {
    static readonly Logger Log = AppLog.Default.SetSource("UnlockCommands");

    /// <summary>
    /// Unlocks with the password, creating the admin account when there is none yet.
    /// </summary>
    public static Command LoginAccount { get; } = new Command(x =>
    {
      var password = (string)x;
      var accounts = MelviVex.Application.Tables.Accounts;

      // An existing account with a wrong password logs a warning and returns before the server is
      // started.
      if (accounts.AccountExists && !accounts.Verify(password))
      {
        Log.Warning("Wrong password");
        return;
      }

      // When there is no account file yet, the first password submitted becomes the admin
      // password.
      if (!accounts.AccountExists)
        accounts.Create(password);

      Log.Info("Unlocked");
      // After the first unlock this call returns at once, so a later unlock only logs.
      HttpServer.Start();
    });
  }
}
