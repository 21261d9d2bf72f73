// Drives the app like a user, the way the launcher (stubs/Android/Launcher) starts it: a fresh stub
// service and data folder, the settings pointing at them, then the MainLauncher activity on the
// device's main looper; commands go through the device's screen (see Headless.Screen).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Headless;
using Microsoft.AspNetCore.Builder;
using PelraVelService;

namespace PelraVel.Tests
{
    public sealed class AppHarness : IDisposable
    {
        /// <summary>
        /// The thread that runs the app's main looper; Start creates it and Stop joins it, so it
        /// lasts for one app run and Restart replaces it.
        /// </summary>
        Thread loop;

        /// <summary>
        /// The steps run in this order for a reason: the stub service starts first because its
        /// address goes into the environment the app reads; the before hook runs after that but
        /// before Start, so a test can change Data, such as the store version or a password, before
        /// the app first uses it. Without storeUrl, the store lookup also goes to the stub service.
        /// </summary>
        public AppHarness(Action<AppHarness> before = null, string storeUrl = null)
        {
            // Port 0 lets the OS choose a free port, and BaseAddress reads back the port actually
            // bound.
            Service = StubService.Start("http://127.0.0.1:0");
            Data = StubService.DataOf(Service);
            ServiceUrl = StubService.BaseAddress(Service);
            // Each harness gets its own temp folder, so saved settings never carry over between
            // tests. Restart keeps the folder, so saved settings survive a restart. Dispose
            // deletes it.
            DataDir = Directory.CreateTempSubdirectory("pelravel-").FullName;
            // These variables are process-wide, which is one reason the assembly turns off
            // parallel tests.
            Environment.SetEnvironmentVariable("PELRAVEL_SERVICE_URL", ServiceUrl);
            Environment.SetEnvironmentVariable("PELRAVEL_STORE_URL", storeUrl ?? ServiceUrl + "store/apps/details?id=");
            Environment.SetEnvironmentVariable("PELRAVEL_DATA_DIR", DataDir);
            before?.Invoke(this);
            Start();
        }

        public WebApplication Service { get; }
        public ServiceData Data { get; }
        public string ServiceUrl { get; }
        public string DataDir { get; }
        public bool Ended => Phone.Ended;
        public IReadOnlyList<string> Opened => Phone.Opened;
        public string Screen => Headless.Screen.Do("show");

        /// <summary>Runs a typed command and returns the screen once the app is idle.</summary>
        public string Do(string command)
        {
            // A screen that starts with "! " marks a failed command. Throwing here stops the test
            // at that command instead of letting it assert on a stale screen.
            var screen = Headless.Screen.Do(command);
            if (screen.StartsWith("! "))
                throw new InvalidOperationException(command + " failed:\n" + screen);
            return screen;
        }

        public string WaitFor(string text, int timeoutMs = 15000) => WaitFor(s => s.Contains(text), timeoutMs, text);

        public string WaitFor(Func<string, bool> condition, int timeoutMs = 15000, string what = "condition")
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                // WaitFor polls with Render every 20 ms. The condition is checked before the
                // deadline, so a match on the last poll still returns. The timeout message
                // includes the last screen.
                var screen = Headless.Screen.Render();
                if (condition(screen))
                    return screen;
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("waited for " + what + "; the screen:\n" + screen);
                Thread.Sleep(20);
            }
        }

        public void Login(string user, string password)
        {
            Do("type RadUserNm " + user);
            Do("type RadPassword " + password);
            Do("tap Login");
            // A wrong pair never reaches the menu, so this waits out the full 15 s and throws a
            // TimeoutException.
            WaitFor("== Menu ==");
        }

        /// <summary>
        /// Runs f on the main looper and returns its value, so Forms state is read on the thread
        /// the app uses.
        /// </summary>
        public T OnMain<T>(Func<T> f) => Phone.Main.Invoke(f);

        public void Restart()
        {
            Stop();
            Start();
        }

        void Start()
        {
            // Run blocks for the life of the app, so it gets its own thread. Making it a
            // background thread means it cannot keep the test process alive. WaitIdle returns once
            // start-up has settled.
            var main = Phone.Launch(Assembly.Load("PelraVel.Droid"));
            loop = new Thread(main.Run) { IsBackground = true, Name = "main" };
            loop.Start();
            main.WaitIdle();
        }

        void Stop()
        {
            Phone.Main.Quit();
            loop.Join();
        }

        public void Dispose()
        {
            // The app is stopped before the service, so it makes no calls to a stopped service.
            // The data folder is deleted last, together with its contents.
            Stop();
            Service.StopAsync().GetAwaiter().GetResult();
            Service.DisposeAsync().AsTask().GetAwaiter().GetResult();
            Directory.Delete(DataDir, true);
        }
    }
}
