using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using TorleMex.Device;
using Xunit;

// The Device waits for the app to settle by watching the process's thread pool, which other tests
// running beside it would keep busy: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorleMex.Tests.App
{
    /// <summary>
    /// The app as the Device starts it, against an in-process LogbookServer on a loopback port; signed
    /// in as the seeded auditor unless asked not to. Tests that use it go in the LOGBOOK_BASE_URI
    /// collection, since the Android stand-in and the setting are one per process.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public const string User = "auditor@torlemex.example";
        public const string Password = "Audit123!";

        public AppSession(bool signIn = true, Action<LogbookServer.LogbookStore> seed = null)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server = LogbookServer.Program.Start(url, LogbookServer.Program.DefaultDataFolder);
            Store = Server.Services.GetRequiredService<LogbookServer.LogbookStore>();
            if (seed != null)
                lock (Store.Sync)
                    seed(Store);
            Environment.SetEnvironmentVariable("LOGBOOK_BASE_URI", url + "/");
            Phone = new Phone(Path.Combine(Path.GetTempPath(), "torlemex-test-" + Guid.NewGuid().ToString("N")));
            Screen = Phone.Launch();
            if (signIn)
                Do("type username " + User, "type password " + Password, "tick licenseAccepted", "tap save");
        }

        public WebApplication Server { get; }
        public LogbookServer.LogbookStore Store { get; }
        public Phone Phone { get; }

        /// <summary>The screen after the last action.</summary>
        public string Screen { get; private set; }

        /// <summary>Acts on each typed line in turn; returns the screen after the last.</summary>
        public string Do(params string[] lines)
        {
            foreach (var line in lines)
                Screen = Phone.Do(line);
            return Screen;
        }

        public void Dispose()
        {
            Android.App.AndroidHost.Shutdown();
            Server.StopAsync().Wait();
        }
    }
}
