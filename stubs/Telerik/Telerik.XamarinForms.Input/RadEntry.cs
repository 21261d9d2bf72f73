// Stand-in for Telerik UI for Xamarin's RadEntry (not served here): an Entry with the members the
// app's XAML and styles set. The watermark is the entry's placeholder.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadEntry : Entry
    {
        public static readonly BindableProperty WatermarkTextColorProperty = BindableProperty.Create(nameof(WatermarkTextColor), typeof(Color), typeof(RadEntry), Color.Default);
        public static readonly BindableProperty BorderStyleProperty = BindableProperty.Create(nameof(BorderStyle), typeof(Color), typeof(RadEntry), Color.Default);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(RadEntry), default(Thickness));

        public string WatermarkText
        {
            get => Placeholder;
            set => Placeholder = value;
        }

        public Color WatermarkTextColor
        {
            get => (Color)GetValue(WatermarkTextColorProperty);
            set => SetValue(WatermarkTextColorProperty, value);
        }

        public Color BorderStyle
        {
            get => (Color)GetValue(BorderStyleProperty);
            set => SetValue(BorderStyleProperty, value);
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }
    }
}
