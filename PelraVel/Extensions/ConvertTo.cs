using Xamarin.Forms;

namespace Extensions
{
    /// <summary>
    /// Reads the number a text holds (sign included); null when the text is empty or not a number.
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
            return null;
        }

        public static int? Integer(Label label)
        {
            return label == null ? null : Integer(label.Text);
        }
    }
}
