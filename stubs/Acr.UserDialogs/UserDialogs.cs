// Stand-in for Acr.UserDialogs (not served here): only the members the app calls. Alerts and
// confirms are handed on to the current page's DisplayAlert on the main thread, so the device
// stand-in shows them like any other alert; the loading indicator is kept as a title.
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        None,
        Black,
        Gradient
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";

        public AlertConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public AlertConfig SetMessage(string message)
        {
            Message = message;
            return this;
        }

        public AlertConfig SetOkText(string okText)
        {
            OkText = okText;
            return this;
        }
    }

    public interface IUserDialogs
    {
        IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        void HideLoading();
        IDisposable Alert(string message, string title = null, string okText = null);
        IDisposable Alert(AlertConfig config);
        Task AlertAsync(AlertConfig config);
        Task<bool> Confirm(string okText, string cancelText, string title, string message);
    }

    public static class UserDialogs
    {
        static IUserDialogs instance;

        public static IUserDialogs Instance
        {
            get => instance ?? throw new InvalidOperationException("UserDialogs.Init has not been called");
            set => instance = value;
        }

        public static void Init(object activity)
        {
            instance = new PageDialogs();
        }
    }

    /// <summary>
    /// Shows every dialog through the page on top of the application's navigation.
    /// </summary>
    public class PageDialogs : IUserDialogs
    {
        /// <summary>The title of the loading indicator on show, null when none is shown.</summary>
        public static string LoadingTitle { get; private set; }

        public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            // This stub draws no indicator and only stores the title in LoadingTitle, where the
            // library shows a progress dialog. onCancel, cancelText and maskType are ignored.
            if (show)
                LoadingTitle = title ?? string.Empty;
            return new Hide(this);
        }

        public void HideLoading()
        {
            LoadingTitle = null;
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Show(title, message, okText ?? "Ok", null);
            // Disposing this result does nothing in this stub, while disposing the library's
            // result dismisses the alert.
            return new Hide(null);
        }

        public IDisposable Alert(AlertConfig config) => Alert(config.Message, config.Title, config.OkText);

        public Task AlertAsync(AlertConfig config) => Show(config.Title, config.Message, config.OkText, null);

        public Task<bool> Confirm(string okText, string cancelText, string title, string message) => Show(title, message, okText, cancelText);

        static Task<bool> Show(string title, string message, string accept, string cancel)
        {
            var answer = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                var page = TopPage(Application.Current?.MainPage);
                answer.SetResult(cancel == null
                    ? await page.DisplayAlert(title, message, accept).ContinueWith(t => true)
                    : await page.DisplayAlert(title, message, accept, cancel));
            });
            return answer.Task;
        }

        static Page TopPage(Page page)
        {
            if (page is MasterDetailPage master)
                return TopPage(master.Detail);
            if (page is NavigationPage navigation)
                return TopPage(navigation.CurrentPage);
            return page?.Navigation.ModalStack.LastOrDefault() ?? page;
        }

        class Hide : IDisposable
        {
            readonly PageDialogs owner;

            public Hide(PageDialogs owner)
            {
                this.owner = owner;
            }

            public void Dispose() => owner?.HideLoading();
        }
    }
}
