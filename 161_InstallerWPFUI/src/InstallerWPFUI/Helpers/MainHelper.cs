using System.Windows.Media;

namespace InstallerWPFUI.Helpers
{
    /// <summary>
    /// Small helpers the pages share.
    /// </summary>
    public static class MainHelper
    {
        /// <summary>
        /// A message holds a link when part of it stands in square brackets: "See [the log] now"
        /// gives the parts "See " and " now" and the link text "the log".
        /// </summary>
        public static bool ParseMessageWithLink(string message, out string[] linkParts, out string linkText)
        {
            linkParts = null;
            linkText = null;
            if (string.IsNullOrEmpty(message))
                return false;
            int start = message.IndexOf('[');
            int end = start < 0 ? -1 : message.IndexOf(']', start);
            if (end < 0)
                return false;
            linkText = message.Substring(start + 1, end - start - 1);
            linkParts = new string[] { message.Substring(0, start), message.Substring(end + 1) };
            return true;
        }

        /// <summary>
        /// A solid brush of a colour written as in XAML, such as "#e0e0e0".
        /// </summary>
        public static Brush GetBrush(string color)
        {
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
        }
    }
}
