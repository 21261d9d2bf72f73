using System;
using Xamarin.Forms;

namespace PelraVel.Views
{
    /// <summary>
    /// A plain page holding one date picker that shows its date in the given format.
    /// </summary>
    public class SalesDatePage : ContentPage
    {
        public SalesDatePage(string format)
        {
            Title = "Date";
            Content = new StackLayout
            {
                Padding = new Thickness(10),
                Children = { new DatePicker { Format = format, Date = DateTime.Today } }
            };
        }
    }
}
