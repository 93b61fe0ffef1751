/*
 * Runs before any test code through a module initializer. It points the config folder, the listen
 * port and the data store into a new temporary folder. Parallel test runs are turned off because
 * the tests share static state.
 */
using MelviVex.Server.Properties;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelviVex.Server.Tests
{
  /// <summary>
  /// Keeps the tests' account file, data store and port away from the real user's.
  /// </summary>
  static class TestSetup
  {
    public static readonly string Folder = Directory.CreateTempSubdirectory("melvivex-tests").FullName;

    [ModuleInitializer]
    internal static void Initialize()
    {
      // On Linux, ApplicationData follows XDG_CONFIG_HOME, so account files land in the temporary
      // folder.
      Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
      Settings.Default.ListenPort = FreePort();
      Settings.Default.DataStore = Path.Combine(Folder, "store");
    }

    public static int FreePort()
    {
      // Port 0 asks the operating system for a free port, which is read and then released for the
      // caller to use.
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      var port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }
  }
}
