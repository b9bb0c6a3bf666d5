/*
 * Escapes text for XML markup. The four markup characters become named entities, characters from
 * space through 255 are copied as they are, and all other characters become decimal numeric
 * references.
 */
namespace DevExpress.XamlTools.XamlWriter {
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Markup.Primitives;
    using DevExpress.XamlTools.Common;
    using DevExpress.XamlTools.Common.ReaderWmf;

    class CommonXamlWriter {
        public static string HtmlEncode(string originalString) {
            StringBuilder sb = new StringBuilder();
            if (originalString == null) return string.Empty;
            for (int i = 0; i < originalString.Length; ++i) {
                char c = originalString[i];
                // Example: "a<b\tç€" gives "a&lt;b&#9;ç&#8364;". The tab (9) is below space and €
                // (8364) is above 255, while ç (231) is copied. A null input returns an empty
                // string.
                if (c == '&')
                    sb.Append("&amp;");
                else if (c == '"')
                    sb.Append("&quot;");
                else if (c == '<')
                    sb.Append("&lt;");
                else if (c == '>')
                    sb.Append("&gt;");
                else if (c >= ' ' && c < 256)
                    sb.Append(c);
                else
                    sb.Append("&#" + ((int)c).ToString(NumberFormatInfo.InvariantInfo) + ";");
            }
            return sb.ToString();
        }
    }
}
