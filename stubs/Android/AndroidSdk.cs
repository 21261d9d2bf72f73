// Stand-in for Xamarin.Android's bindings of the Android SDK (Mono.Android): only the members that
// PelraVel.Droid/MainActivity.cs calls. They act on the headless device (Headless.Phone).
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Headless;

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        /// <summary>
        /// This stub ignores the pid and ends the app on any call, where Android kills the process
        /// with that id.
        /// </summary>
        public static void KillProcess(int pid) => Phone.End("[process ended]");
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// For text with no colon, this stub gives the whole text, where Android's Uri returns null
        /// for a relative reference.
        /// </summary>
        public string Scheme => text.Split(':')[0];

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => text;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public class PackageInfo
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
    }

    public class PackageManager
    {
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != Phone.PackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = Phone.VersionName };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Content
{
    public abstract class Context
    {
        public string PackageName => Phone.PackageName;

        public PackageManager PackageManager { get; } = new PackageManager();

        public void StartActivity(Intent intent) => Phone.Open(intent);
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public interface IDialogInterface
    {
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }

    public class AlertDialog : IDialogInterface
    {
        readonly Dialog dialog = new Dialog();

        public class Builder
        {
            readonly AlertDialog alert = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                alert.dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                alert.dialog.Message = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                alert.dialog.Cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, handler, -1);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, handler, -2);

            Builder Button(string text, EventHandler<DialogClickEventArgs> handler, int which)
            {
                alert.dialog.Buttons.Add((text, () => handler?.Invoke(alert, new DialogClickEventArgs(which))));
                return this;
            }

            public AlertDialog Show()
            {
                Phone.Show(alert.dialog);
                return alert;
            }
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast
    {
        string text;

        /// <summary>
        /// This stub ignores the context and the duration, while Android shows a short or long
        /// toast.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show() => Phone.Toast(text);
    }
}
