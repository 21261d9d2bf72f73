// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init and
// FormsAppCompatActivity, with a headless platform instead of Android renderers: the main thread is
// the device's looper, Application.Properties live in a file of the app's data folder, and page
// alerts go to the device's screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Headless;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object Subscriber = new object();

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Device.SetIdiom(TargetIdiom.Phone);
            Device.PlatformServices = new HeadlessPlatform();
            Device.Info = new PhoneInfo();
            if (!IsInitialized)
            {
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
                DependencyService.Register<IDeserializer, PropertiesFile>();
                MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, alert) => Screen.ShowAlert(alert));
            }
            Phone.Main.AfterEach -= Screen.Attach;
            Phone.Main.AfterEach += Screen.Attach;
            IsInitialized = true;
        }

        sealed class HeadlessPlatform : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != Phone.Main.Thread;
            /// <summary>
            /// This stub always gives Light, where the Android platform reads the device's night
            /// mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Phone.Main.Post(_ => action(), null);

            public Ticker CreateTicker() => new LoopTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small or NamedSize.Caption => 12,
                NamedSize.Medium or NamedSize.Subtitle => 16,
                NamedSize.Large => 20,
                NamedSize.Title => 24,
                NamedSize.Header => 14,
                _ => 14
            };

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// This stub throws on any call, while the Android platform returns the app's isolated
            /// storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => Phone.OpenUri(uri.ToString());

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                var main = Phone.Main;
                Timer timer = null;
                timer = new Timer(_ => main.Post(__ =>
                {
                    if (callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        timer.Dispose();
                }, null), null, interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => Phone.End("[process ended]");

            /// <summary>
            /// This stub gives 100 by 40 for every view and ignores the constraints, while the
            /// Android platform measures the native view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
        }

        sealed class LoopTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                var main = Phone.Main;
                timer = new Timer(_ => main.Post(__ => SendSignals(), null), null, 0, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        sealed class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Application.Properties, kept as JSON in the app's data folder.</summary>
        sealed class PropertiesFile : IDeserializer
        {
            static string FilePath => Path.Combine(Phone.DataDir, "PropertyStore.json");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                var properties = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                    {
                        properties[pair.Key] = pair.Value.ValueKind switch
                        {
                            JsonValueKind.String => pair.Value.GetString(),
                            JsonValueKind.True or JsonValueKind.False => pair.Value.GetBoolean(),
                            JsonValueKind.Number => pair.Value.TryGetInt32(out var i) ? i : pair.Value.GetDouble(),
                            _ => null
                        };
                    }
                }
                return Task.FromResult<IDictionary<string, object>>(properties);
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                Directory.CreateDirectory(Phone.DataDir);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(properties));
                return Task.CompletedTask;
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public int TabLayoutResource { get; set; }
        public int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        protected void LoadApplication(Application application)
        {
            // Beyond the null check, this stub only attaches the headless screen. The Android
            // platform also builds renderers for the application's pages.
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            Screen.Attach();
        }
    }
}
