// Stand-in for the Android device and OS around the app: the package installed from
// PelraVel.Droid/Properties/AndroidManifest.xml, the launcher starting the MainLauncher activity,
// the main thread's looper, open dialogs, toasts, activities started by intents, and process end.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Headless
{
    /// <summary>An open dialog: its buttons run their action when answered.</summary>
    public class Dialog
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public bool Cancelable { get; set; } = true;
        public List<(string Text, Action Click)> Buttons { get; } = new List<(string, Action)>();
    }

    public static class Phone
    {
        static readonly XElement Manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
        internal static readonly object Gate = new object();
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static readonly List<(string Line, bool Seen)> Notes = new List<(string, bool)>();

        public static string PackageName => (string)Manifest.Attribute("package");
        public static string VersionName => (string)Manifest.Attribute(XNamespace.Get("http://schemas.android.com/apk/res/android") + "versionName");
        public static string DataDir => Environment.GetEnvironmentVariable("PELRAVEL_DATA_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "PelraVel");

        public static Looper Main { get; private set; }
        public static string EndLine { get; private set; }
        public static bool Ended => EndLine != null;
        public static List<string> Opened { get; } = new List<string>();

        /// <summary>
        /// What the launcher does: a fresh main looper, then the activity marked MainLauncher is created
        /// and its OnCreate runs on it. The caller runs the looper.
        /// </summary>
        public static Looper Launch(Assembly app)
        {
            lock (Gate)
            {
                Dialogs.Clear();
                Notes.Clear();
                Opened.Clear();
                EndLine = null;
            }
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Main = new Looper();
            Main.Post(_ => ((Activity)Activator.CreateInstance(type)).PerformCreate(null), null);
            return Main;
        }

        public static void End(string line)
        {
            EndLine = line;
            Main.Quit();
        }

        public static void Show(Dialog dialog)
        {
            lock (Gate)
                Dialogs.Add(dialog);
        }

        public static void Toast(string text) => Note("[toast] " + text);

        public static void Note(string line)
        {
            lock (Gate)
                Notes.Add((line, false));
        }

        /// <summary>No store app is installed; any other address opens (in the browser).</summary>
        public static void Open(Intent intent)
        {
            var uri = intent.Data?.ToString();
            if (intent.Data?.Scheme == "market")
                throw new ActivityNotFoundException("No Activity found to handle Intent { act=" + intent.Action + " dat=" + uri + " }");
            OpenUri(uri);
        }

        public static void OpenUri(string uri)
        {
            lock (Gate)
                Opened.Add(uri);
            Note("[opened] " + uri);
        }

        public static bool HasDialog
        {
            get
            {
                lock (Gate)
                    return Dialogs.Count > 0;
            }
        }
    }

    /// <summary>
    /// The main thread's message loop, like Android's Looper: posted work runs one item at a time on the
    /// thread that calls Run, which is also the synchronization context, so awaits resume on it.
    /// </summary>
    public sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int operations;
        volatile bool busy;
        volatile bool quit;

        public Thread Thread { get; private set; }
        public bool Running => !quit;
        public event Action AfterEach;

        public override void Post(SendOrPostCallback d, object state)
        {
            if (!quit)
                queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;

        // Async void methods started on the loop count as pending work until they finish.
        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public void Run()
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            while (!quit)
            {
                var action = queue.Take();
                busy = true;
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Phone.Note("[error] " + e.GetType().Name + ": " + e.Message);
                    Console.Error.WriteLine(e);
                }
                try
                {
                    AfterEach?.Invoke();
                }
                finally
                {
                    busy = false;
                }
            }
        }

        public void Quit()
        {
            quit = true;
            queue.Add(() => { });
        }

        /// <summary>Runs f on the loop and returns its result; default when the loop has ended.</summary>
        public T Invoke<T>(Func<T> f)
        {
            if (Thread.CurrentThread == Thread)
                return f();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try
                {
                    done.SetResult(f());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            while (!done.Task.Wait(20))
                if (quit)
                    return default;
            return done.Task.Result;
        }

        /// <summary>
        /// Idle: nothing queued or running, and no async work pending on the loop unless a dialog waits
        /// for the user; it must hold for 100 ms (work handed to other threads comes back by then).
        /// </summary>
        public void WaitIdle(int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            var quiet = DateTime.UtcNow;
            while (!quit && DateTime.UtcNow < end && DateTime.UtcNow - quiet < TimeSpan.FromMilliseconds(100))
            {
                if (queue.Count > 0 || busy || (Volatile.Read(ref operations) > 0 && !Phone.HasDialog))
                    quiet = DateTime.UtcNow;
                Thread.Sleep(10);
            }
        }
    }
}
