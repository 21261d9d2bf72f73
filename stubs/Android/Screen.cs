// Stand-in for the phone's display and touch screen (the part Xamarin.Forms' Android renderers play):
// a text rendering of what is visible on the current page, and typed commands that tap, type, pick,
// pull, press back and answer dialogs. Everything touching the pages runs on the main looper.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    /// <summary>
    /// Screen is the text-mode screen for the app. Do clears notes already shown, then runs the
    /// command on the main looper through Try and Run. Run hands the command to Back, Answer, or
    /// Find with a tap, type or pick action, and ends on the loop, or returns an unknown-command
    /// message. Do then waits for the loop to go idle and calls Render. Both Draw and Find work on
    /// the same list from Visible, which walks the top modal page, or else the main page, and skips
    /// hidden elements. Render adds open dialogs and every pending note to the page text and marks
    /// those notes seen, so the next real command drops them.
    /// </summary>
    public static class Screen
    {
        /// <summary>Runs one typed command, waits until the main loop is idle and returns the screen; a
        /// failed command puts "! reason" on the first line.</summary>
        public static string Do(string line)
        {
            line = (line ?? string.Empty).Trim();
            if (line.Length > 0 && line != "show")
            {
                lock (Phone.Gate)
                    Phone.Notes.RemoveAll(n => n.Seen);
            }
            string error = Phone.Main.Running ? Phone.Main.Invoke(() => Try(line)) : "the app is not running";
            Phone.Main.WaitIdle();
            var screen = Render();
            return error == null ? screen : "! " + error + "\n" + screen;
        }

        public static string Render()
        {
            var text = (Phone.Main.Running ? Phone.Main.Invoke(Draw) : null) ?? string.Empty;
            lock (Phone.Gate)
            {
                foreach (var d in Phone.Dialogs)
                    text += "[dialog] " + (d.Title == null ? string.Empty : d.Title + ": ") + d.Message + " " + string.Join(" ", d.Buttons.Select(b => "[" + b.Text + "]")) + "\n";
                for (int i = 0; i < Phone.Notes.Count; i++)
                {
                    text += Phone.Notes[i].Line + "\n";
                    Phone.Notes[i] = (Phone.Notes[i].Line, true);
                }
            }
            return Phone.Ended ? text + Phone.EndLine + "\n" : text;
        }

        /// <summary>Page alerts (DisplayAlert, sent through MessagingCenter) become dialogs.</summary>
        public static void ShowAlert(AlertArguments alert)
        {
            var dialog = new Dialog { Title = alert.Title, Message = alert.Message };
            if (alert.Accept != null)
                dialog.Buttons.Add((alert.Accept, () => alert.SetResult(true)));
            if (alert.Cancel != null)
                dialog.Buttons.Add((alert.Cancel, () => alert.SetResult(false)));
            Phone.Show(dialog);
        }

        /// <summary>Every page the app holds is on the platform, so its alerts reach the screen.</summary>
        public static void Attach()
        {
            var app = Application.Current;
            if (app?.MainPage == null)
                return;
            Attach(app.MainPage);
            foreach (var modal in app.MainPage.Navigation.ModalStack)
                Attach(modal);
        }

        static void Attach(Element element)
        {
            if (element is Page page)
            {
                if (!page.IsPlatformEnabled)
                    page.IsPlatformEnabled = true;
                foreach (var child in ((IElementController)page).LogicalChildren)
                    Attach(child);
            }
        }

        static Page Top()
        {
            var main = Application.Current?.MainPage;
            return main?.Navigation.ModalStack.LastOrDefault() ?? main;
        }

        static List<(Element Element, int Depth)> Visible()
        {
            var list = new List<(Element, int)>();
            Walk(Top(), 0, list);
            return list;
        }

        static void Walk(Element element, int depth, List<(Element, int)> list)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case FlyoutPage flyout:
                    Walk(flyout.Flyout, depth, list);
                    Walk(flyout.Detail, depth, list);
                    return;
                case NavigationPage navigation:
                    Walk(navigation.CurrentPage, depth, list);
                    return;
                case TabbedPage tabbed:
                    Walk(tabbed.CurrentPage, depth, list);
                    return;
            }
            list.Add((element, depth));
            if (element is ContentPage page)
            {
                foreach (var item in page.ToolbarItems)
                    list.Add((item, depth + 1));
                Walk(page.Content, depth + 1, list);
            }
            else if (element is RadSlideView slides && slides.ItemsSource?.Cast<object>().ElementAtOrDefault(slides.SelectedIndex) is View slide)
                Walk(slide, depth, list);
            else if (element is ILayoutController layout)
            {
                foreach (var child in layout.Children)
                    Walk(child, depth, list);
            }
        }

        static string Draw() => string.Concat(Visible().Select(e => Line(e.Element, new string(' ', 2 * e.Depth))));

        static string Line(Element e, string indent)
        {
            string Kind(string kind) => indent + kind + (string.IsNullOrEmpty(e.StyleId) ? ": " : " " + e.StyleId + ": ");
            string Hint(string hint) => string.IsNullOrEmpty(hint) ? string.Empty : " (" + hint + ")";
            string text = e switch
            {
                ContentPage p => indent + "== " + p.Title + " ==",
                ToolbarItem t when t.Parent is Page p && p.ToolbarItems.IndexOf(t) == 0 => indent + "toolbar: " + string.Join(" ", p.ToolbarItems.Select(i => "[" + i.Text + "]" + (i.IsEnabled ? string.Empty : " (disabled)"))),
                Label l => Kind("label") + (l.Text ?? l.FormattedText?.ToString()),
                Button b => Kind("button") + b.Text + (Enabled(b) ? string.Empty : " (disabled)"),
                SearchBar s => Kind("search") + "\"" + s.Text + "\"" + Hint(s.Placeholder),
                Entry x => Kind("entry") + "\"" + (x.IsPassword ? new string('*', x.Text?.Length ?? 0) : x.Text) + "\"" + Hint(x.Placeholder),
                Editor x => Kind("editor") + "\"" + x.Text + "\"" + Hint(x.Placeholder),
                Picker p => Kind("picker") + string.Join(" ", new[] { p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : null, string.IsNullOrEmpty(p.Title) ? null : "(placeholder: " + p.Title + ")" }.Where(s => !string.IsNullOrEmpty(s))),
                DatePicker d => Kind("date") + d.Date.ToString(d.Format),
                TimePicker t => Kind("time") + DateTime.Today.Add(t.Time).ToString(t.Format),
                Switch s => Kind("switch") + (s.IsToggled ? "on" : "off"),
                CheckBox c => Kind("check") + (c.IsChecked ? "on" : "off"),
                RadSlideView s => Kind("slides") + string.Join(" | ", Items(s.ItemsSource).Select((item, i) => i == s.SelectedIndex ? "[" + Text(item) + "]" : Text(item))),
                RadListView l => Kind("list") + string.Concat(Items(l.ItemsSource).Select((item, i) => "\n" + indent + "  row " + i + (Equals(item, l.SelectedItem) ? " (selected)" : string.Empty) + ": " + RowText(l, item))),
                _ => null
            };
            return text == null ? string.Empty : text + "\n";
        }

        static List<object> Items(IEnumerable items) => items?.Cast<object>().ToList() ?? new List<object>();

        static string Text(object item) => item is Element e ? (e.StyleId ?? e.GetType().Name) : item?.ToString();

        static string RowText(RadListView list, object item)
        {
            var texts = new List<(Element, int)>();
            Walk(list.CreateRow(item), 0, texts);
            return string.Join(" ", texts.Select(t => t.Item1 switch
            {
                Label l => l.Text ?? l.FormattedText?.ToString(),
                Button b => b.Text,
                InputView i => i.Text,
                _ => null
            }).Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()));
        }

        static bool Enabled(Element e)
        {
            for (; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsEnabled)
                    return false;
            return true;
        }

        static string Try(string line)
        {
            try
            {
                return Run(line);
            }
            catch (Exception e)
            {
                return e.GetType().Name + ": " + e.Message;
            }
        }

        static string Run(string line)
        {
            var command = line.Split(' ')[0].ToLowerInvariant();
            var rest = line.Substring(command.Length).Trim();
            var whole = rest.Length > 1 && rest.StartsWith("\"") && rest.EndsWith("\"") ? rest.Substring(1, rest.Length - 2) : rest;
            switch (command)
            {
                case "":
                case "show":
                    return null;
                case "quit":
                    Phone.Main.Quit();
                    return null;
                case "back":
                    return Back();
                case "answer":
                    return Answer(whole);
                case "pull":
                    return Find(whole, e => e is RadListView, e => ((RadListView)e).RequestRefresh());
                case "tap":
                    return Find(whole, e => e is Button || e is ToolbarItem || e is View v && Tapper(v) != null, Tap);
                case "type":
                case "pick":
                case "slide":
                case "row":
                    var key = rest.StartsWith("\"") && rest.IndexOf('"', 1) > 0 ? rest.Substring(1, rest.IndexOf('"', 1) - 1) : rest.Split(' ')[0];
                    var value = rest.Substring(Math.Min(rest.Length, key.Length + (rest.StartsWith("\"") ? 2 : 0))).Trim();
                    if (command == "type")
                        return Find(key, e => e is InputView, e => ((InputView)e).Text = value);
                    return Find(key, e => e is Picker || e is DatePicker || e is TimePicker || e is RadSlideView || e is RadListView, e => Pick(e, value));
                default:
                    return "unknown command: " + command;
            }
        }

        /// <summary>Finds a visible element by x:Name, else by its text or placeholder, and acts on it.</summary>
        static string Find(string key, Func<Element, bool> kind, Action<Element> act)
        {
            var all = Visible().Select(e => e.Element).Where(kind).ToList();
            var element = all.FirstOrDefault(e => Same(e.StyleId, key)) ?? all.FirstOrDefault(e => Same(e switch
            {
                Button b => b.Text,
                ToolbarItem t => t.Text,
                Label l => l.Text,
                InputView i => i is Entry x ? x.Placeholder : i is Editor y ? y.Placeholder : ((SearchBar)i).Placeholder,
                Picker p => p.Title,
                _ => null
            }, key));
            if (element == null)
                return "no such element on the screen: " + key;
            if (!(element is ToolbarItem) && !Enabled(element) || element is ToolbarItem t && !t.IsEnabled)
                return "disabled: " + key;
            act(element);
            return null;
        }

        static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        static TapGestureRecognizer Tapper(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

        static void Tap(Element element)
        {
            if (element is Button button)
                ((IButtonController)button).SendClicked();
            else if (element is ToolbarItem item)
                ((IMenuItemController)item).Activate();
            else
                Tapper((View)element).SendTapped((View)element);
        }

        static void Pick(Element element, string value)
        {
            int Index(IList<string> texts, bool contains = false)
            {
                if (int.TryParse(value, out var i) && i >= 0 && i < texts.Count)
                    return i;
                i = texts.ToList().FindIndex(t => Same(t, value) || contains && t != null && t.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
                return i >= 0 ? i : throw new ArgumentException("no such item: " + value);
            }
            switch (element)
            {
                case Picker picker:
                    picker.SelectedIndex = Index(picker.Items);
                    break;
                case DatePicker date:
                    date.Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    break;
                case TimePicker time:
                    time.Time = TimeSpan.ParseExact(value, "hh\\:mm", CultureInfo.InvariantCulture);
                    break;
                case RadSlideView slides:
                    slides.SelectedIndex = Index(Items(slides.ItemsSource).Select(Text).ToList());
                    break;
                case RadListView list:
                    var items = Items(list.ItemsSource);
                    list.TapItem(items[Index(items.Select(item => RowText(list, item)).ToList(), true)]);
                    break;
            }
        }

        /// <summary>The device back key: a modal page first, then the main page; unhandled, the app closes.</summary>
        static string Back()
        {
            // The back key never reaches an open dialog here. On Android, a cancelable dialog
            // takes the back key first and closes. This stub passes the key to the pages even
            // while Phone.Dialogs is not empty, and the dialog stays open.
            var main = Application.Current?.MainPage;
            var modal = main?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    main.Navigation.PopModalAsync();
            }
            else if (main != null && !main.SendBackButtonPressed())
                Phone.End("[app closed]");
            return null;
        }

        static string Answer(string text)
        {
            Action click;
            lock (Phone.Gate)
            {
                var dialog = Phone.Dialogs.LastOrDefault(d => d.Buttons.Any(b => Same(b.Text, text)));
                if (dialog == null)
                    return "no open dialog with the button: " + text;
                Phone.Dialogs.Remove(dialog);
                click = dialog.Buttons.First(b => Same(b.Text, text)).Click;
            }
            click();
            return null;
        }
    }
}
