/*
 * Builds an HTML fragment and its CSS that describe one exception for display in a window.
 * AppendCss fills the stylesheet's numbered placeholders with colors from the options, and
 * AppendBody writes a message paragraph, a details paragraph with type, source and optional
 * HResult, and an inner-exception link when one exists. Each Add method returns early on a null or
 * empty value, so a missing field writes no markup. The constructor stores the exception info and
 * options, and every later call reads from them.
 */
using System;
using System.Drawing;
using System.Text;
using CR_DebuggerVisualizer.Options;
using DevExpress.CodeRush.Core;
using Color = System.Drawing.Color;

namespace CR_DebuggerVisualizer
{
  class ExceptionHtmlReportBuilder : IHtmlContentBuilder
  {
    /// <summary>
    /// Doubled braces are literal CSS braces for String.Format, while {0} to {6} follow the
    /// argument order in AppendCss, so {5} is the background and {6} the plain text color.
    /// </summary>
    const string STR_Css = @"     body {{
        background-color: {5};
      }}
      p.exceptionmessage {{
        color: {0};
        font-size: 0.875em;
        font-weight: bold;
        padding: 0pt 5pt;
      }}
      p.exceptiondetails {{
        padding: 0pt 5pt;
      }}
      a.inner {{
        color: {4};
        padding: 0pt 5pt;
      }}
      span.exceptiontype {{
        color: {1};
        font-weight: bold;
      }}
      span.exceptionsource {{
        color: {2};
        font-weight: bold;
      }}
      span.exceptionhresult {{
        color: {3};
        font-weight: bold;
      }}
      span.text {{
        color: {6};
        padding: 0pt 5pt;
      }}
";
    /// <summary>
    /// Each format takes one value and inserts it as given, so any escaping has to happen before
    /// the call.
    /// </summary>
    const string STR_MessageFormat = @"<p class=""exceptionmessage"">{0}</p>";
    const string STR_TypeFormat = @"<span class=""text"">Type: </span><span class=""exceptiontype"">{0}</span><br>";
    const string STR_SourceFormat = @"<span class=""text"">Source: </span><span class=""exceptionsource"">{0}</span><br>";
    const string STR_HResultFormat = @"<span class=""text"">HResult: </span><span class=""exceptionhresult"">{0}</span><br>";
    const string STR_InnerExceptionLink = @"<a class=""inner"" href=""Inner"">Show inner exception</a>";
    ExceptionInfo _ExceptionInfo;
    ExceptionWindowOptions _Options;
    public ExceptionHtmlReportBuilder(ExceptionInfo exceptionInfo, ExceptionWindowOptions options)
    {
      _Options = options;
      _ExceptionInfo = exceptionInfo;
    }

    /// <summary>
    /// ColorTranslator.ToHtml gives a color name for known colors and a "#RRGGBB" string otherwise,
    /// either of which CSS accepts.
    /// </summary>
    string GetColor(ColorSetting color)
    {
      return ColorTranslator.ToHtml(color.Color);
    }
    /// <summary>
    /// The ampersand is replaced first so the entities added by the later steps are not escaped
    /// again; for example, "a&lt;b" becomes "a&amp;lt;b" rather than "a&amp;amp;lt;b".
    /// </summary>
    static string HtmlEscape(string text)
    {
      return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
    }
    void AddExceptionType(StringBuilder builder, string type)
    {
      if (String.IsNullOrEmpty(type))
        return;
      // The order matters: ">" becomes "&gt" first so the "<" step's own markup is not re-escaped,
      // then every "&gt" is wrapped. The "." and "," steps also rewrite dots and commas inside the
      // span markup inserted before them, such as the quotes' class names. Example: "List<int>"
      // becomes "List<span class="paren">&lt</span>int<span class="paren">&gt</span>" before those
      // later steps run.
      type = type.Replace(">", "&gt").Replace("<", @"<span class=""paren"">&lt</span>")
        .Replace("&gt", @"<span class=""paren"">&gt</span>").Replace(".", @"<span class=""dot"">.</span>")
        .Replace(",", @"<span class=""comma"">,</span>");
      builder.AppendFormat(STR_TypeFormat, type);
      builder.AppendLine();
    }
    void AddExceptionMessage(StringBuilder builder, string message)
    {
      if (String.IsNullOrEmpty(message))
        return;
      // Escaping runs before newlines turn into <br>, so those tags survive, and dropping carriage
      // returns makes "a\r\nb" yield "a<br>b" with a single break.
      message = HtmlEscape(message).Replace("\r", String.Empty).Replace("\n", @"<br>");
      builder.AppendFormat(STR_MessageFormat, message);
      builder.AppendLine();
    }
    void AddExceptionSource(StringBuilder builder, string source)
    {
      if (String.IsNullOrEmpty(source))
        return;
      builder.AppendFormat(STR_SourceFormat, HtmlEscape(source));
      builder.AppendLine();
    }
    void AddExceptionHResult(StringBuilder builder, string hResult)
    {
      if (String.IsNullOrEmpty(hResult))
        return;
      // The HResult line is written only when the options enable it, even if a value is present.
      if (!Options.DisplayHResult)
        return;
      builder.AppendFormat(STR_HResultFormat, hResult);
      builder.AppendLine();
    }
    void AddInnerExceptionLink(StringBuilder builder)
    {
      builder.AppendLine(STR_InnerExceptionLink);
    }

    /// <summary>
    /// The details paragraph is always opened and closed, so it stays empty when type, source and
    /// HResult are all missing.
    /// </summary>
    void AddExceptionInfo(ExceptionInfo info, StringBuilder builder)
    {
      AddExceptionMessage(builder, info.Message);
      builder.Append("<p class=\"exceptiondetails\">");
      AddExceptionType(builder, info.Type);
      AddExceptionSource(builder, info.Source);
      AddExceptionHResult(builder, info.HResult);
      builder.Append("</p>");
      if (info.Inner != null)
      {
        builder.Append("<p class=\"exceptiondetails\">");
        AddInnerExceptionLink(builder);
        builder.Append("</p>");
      }
      // The stack trace analysis runs after the HTML is written, and nothing it returns is added
      // to the builder here.
      if (Options.OutlineLines)
        StackTraceHelper.AnalyzeIssues(info);
    }

    ExceptionWindowColorSettings Colors { get { return Options.ExceptionColors; } }
    /// <summary>
    /// Every read looks up the setting by its fixed key and converts it again, so changed options
    /// show up the next time the CSS is built.
    /// </summary>
    string MessageColor { get { return GetColor(Colors["Exception.Message"]); } }
    string TypeColor { get { return GetColor(Colors["Exception.Type"]); } }
    string SourceColor { get { return GetColor(Colors["Exception.Source"]); } }
    string HResultColor { get { return GetColor(Colors["Exception.HResult"]); } }
    string InnerExceptionColor { get { return GetColor(Colors["Exception.Inner exception"]); } }
    string TextColor { get { return GetColor(Colors["Exception.Text"]); } }
    /// <summary>
    /// The background comes from the call stack color group, not the exception colors, and the cast
    /// exposes the group's indexer for the key.
    /// </summary>
    string BackgroundColor { get { return GetColor(((ColorSettingGroup)Options.CallStackColors)["Main.Background"]); } }

    public ExceptionWindowOptions Options { get { return _Options; } }
    #region IHtmlContentBuilder Members

    public void AppendBody(StringBuilder builder)
    {
      AddExceptionInfo(_ExceptionInfo, builder);
    }

    public void AppendCss(StringBuilder builder)
    {
      // The order of these arguments must match the placeholder numbers in STR_Css, so a new color
      // goes at the position its number names.
      builder.AppendFormat(STR_Css, MessageColor, TypeColor, SourceColor, HResultColor, InnerExceptionColor, BackgroundColor, TextColor);
    }

    #endregion
  }
}
