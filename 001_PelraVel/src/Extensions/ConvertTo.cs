using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Extensions
{
    /// <summary>
    /// Reads the number held in a text: the whole text when it is one (sign included), else its
    /// first run of digits; null when the text holds none.
    /// </summary>
    public static class ConvertTo
    {
        public static int? Integer(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            int value;
            if (int.TryParse(text.Trim(), out value))
                return value;
            Match m = Regex.Match(text, @"\d+");
            if (m.Success && int.TryParse(m.Value, out value))
                return value;
            return null;
        }

        public static int? Integer(Label label)
        {
            return label == null ? null : Integer(label.Text);
        }
    }
}
