using System.Text;

namespace DevExpress.CodeRush.Core
{
    public sealed partial class StringServices
    {
        /// <summary>
        /// The text as XML (or HTML) character data: &amp;, &lt;, &gt; and the double quote written as entities.
        /// </summary>
        public string TextToXML(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char ch in text)
                switch (ch)
                {
                    case '&': result.Append("&amp;"); break;
                    case '<': result.Append("&lt;"); break;
                    case '>': result.Append("&gt;"); break;
                    case '"': result.Append("&quot;"); break;
                    default: result.Append(ch); break;
                }
            return result.ToString();
        }
    }
}
