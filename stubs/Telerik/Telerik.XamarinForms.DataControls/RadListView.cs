// Stand-in for Telerik UI for Xamarin's RadListView (not served here): a list of rows built from
// ItemTemplate. TapItem does what a finger does: it selects the item, raises SelectionChanged,
// then ItemTapped with a plain ViewCell holding the row; RequestRefresh is a pull to refresh.
using System;
using System.Collections;
using System.Collections.Specialized;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode;

namespace Telerik.XamarinForms.DataControls
{
    public class RadListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadListView));
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(RadListView), null, BindingMode.TwoWay);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public DataTemplate ItemTemplate { get; set; }
        public ListViewItemStyle SelectedItemStyle { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        public bool IsItemSwipeEnabled { get; set; }
        public bool IsRefreshing { get; private set; }
        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;
        public ListViewLinearLayout LayoutDefinition { get; set; }

        public event EventHandler<NotifyCollectionChangedEventArgs> SelectionChanged;
        public event EventHandler<PullToRefreshRequestedEventArgs> RefreshRequested;
        public event EventHandler<ItemTapEventArgs> ItemTapped;
        public event EventHandler<ItemHoldEventArgs> ItemHold;

        /// <summary>
        /// The row for an item: the template's view bound to the item, or the item's text.
        /// </summary>
        public View CreateRow(object item)
        {
            var content = ItemTemplate?.CreateContent();
            var row = (content as ListViewTemplateCell)?.View ?? content as View ?? new Label { Text = item?.ToString() };
            row.BindingContext = item;
            return row;
        }

        public void TapItem(object item)
        {
            if (SelectionMode != SelectionMode.None)
            {
                SelectedItem = item;
                SelectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
            }
            ItemTapped?.Invoke(new ViewCell { View = CreateRow(item), BindingContext = item }, new ItemTapEventArgs(item));
        }

        public void HoldItem(object item)
        {
            ItemHold?.Invoke(this, new ItemHoldEventArgs(item));
        }

        public void RequestRefresh()
        {
            if (!IsPullToRefreshEnabled)
                return;
            IsRefreshing = true;
            RefreshRequested?.Invoke(this, new PullToRefreshRequestedEventArgs());
        }

        public void EndRefresh(bool animate)
        {
            IsRefreshing = false;
        }
    }
}
