// Stand-in for the Telerik.XamarinForms.DataControls.ListView types the app uses (not served here).
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.ListView
{
    public enum SelectionMode
    {
        None,
        Single,
        Multiple
    }

    [ContentProperty(nameof(View))]
    public class ListViewTemplateCell : BindableObject
    {
        public View View { get; set; }
    }

    /// <summary>
    /// Only BackgroundColor here; Telerik's item style also has BorderColor, BorderWidth and
    /// BorderLocation, which this stub lacks.
    /// </summary>
    public class ListViewItemStyle : BindableObject
    {
        public Color BackgroundColor { get; set; }
    }

    public class ListViewLinearLayout
    {
        public double ItemLength { get; set; }
    }

    public class ItemTapEventArgs : EventArgs
    {
        public ItemTapEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class ItemHoldEventArgs : ItemTapEventArgs
    {
        public ItemHoldEventArgs(object item) : base(item)
        {
        }
    }

    public class PullToRefreshRequestedEventArgs : EventArgs
    {
    }
}
