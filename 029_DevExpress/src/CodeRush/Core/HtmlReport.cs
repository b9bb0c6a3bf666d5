using System;
using System.IO;
using System.Text;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// An HTML page put together from content builders (their styles, then their bodies) and written
    /// by BuildHtml to a temporary file, HtmlResultFile, for a browser control to show; CleanUp
    /// deletes the file.
    /// </summary>
    public class HtmlReport
    {
        readonly string _Title;
        readonly StringBuilder _Css = new StringBuilder();
        readonly StringBuilder _Body = new StringBuilder();
        string _HtmlResultFile;

        public HtmlReport(string title)
        {
            _Title = title;
        }

        public void AddCssStyles(IHtmlContentBuilder builder)
        {
            if (builder != null)
                builder.AppendCss(_Css);
        }

        public void AddBody(IHtmlContentBuilder builder)
        {
            if (builder != null)
                builder.AppendBody(_Body);
        }

        /// <summary>
        /// Forgets the styles and bodies added so far.
        /// </summary>
        public void ClearHtml()
        {
            _Css.Length = 0;
            _Body.Length = 0;
        }

        /// <summary>
        /// Writes the page to HtmlResultFile, creating the file on the first call and overwriting it
        /// on later ones.
        /// </summary>
        public void BuildHtml()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine("<!DOCTYPE html>");
            html.AppendLine("<html>");
            html.AppendLine("<head>");
            html.AppendLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
            html.Append("<title>").Append(System.Net.WebUtility.HtmlEncode(_Title ?? string.Empty)).AppendLine("</title>");
            html.AppendLine("<style type=\"text/css\">");
            html.Append(_Css.ToString());
            html.AppendLine("</style>");
            html.AppendLine("</head>");
            html.AppendLine("<body>");
            html.Append(_Body.ToString());
            html.AppendLine("</body>");
            html.AppendLine("</html>");
            File.WriteAllText(HtmlResultFile, html.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Deletes the written page, if any; a later BuildHtml writes a new one.
        /// </summary>
        public void CleanUp()
        {
            if (_HtmlResultFile == null)
                return;
            try
            {
                if (File.Exists(_HtmlResultFile))
                    File.Delete(_HtmlResultFile);
            }
            catch (IOException)
            {
                // A browser may still hold the file; it stays in the temporary folder.
            }
            _HtmlResultFile = null;
        }

        /// <summary>
        /// The path of the page in the temporary folder.
        /// </summary>
        public string HtmlResultFile
        {
            get
            {
                if (_HtmlResultFile == null)
                    _HtmlResultFile = Path.Combine(Path.GetTempPath(), "CodeRushReport_" + Guid.NewGuid().ToString("N") + ".html");
                return _HtmlResultFile;
            }
        }

    }
}
