/*
 * Renders a call stack as colored HTML for a browser control. AppendCss fills a style sheet with
 * the user's call stack colors, and AppendBody writes one table row per frame. Frames are first
 * grouped by CallStackHelper.CompactCallStack, and each group gets a leading cell spanning its
 * rows that shows the repeat count when the group recurs. Every type, member, anonymous method and
 * file reference becomes an anchor whose href is a '*'-separated command string, such as
 * "Type*frame index*type id", which the navigator splits to decide where to go.
 */
using System.Linq;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.CodeRush.Core.CallStack {
  public class CallStackHtmlReportBuilder : IHtmlContentBuilder {
    /// <summary>
    /// Composite format string for AppendFormat. Literal braces are doubled, and placeholders 0
    /// through 15 are filled in AppendCss in this order: background, type, member, file name,
    /// outline, external code, dot, comma, parens, 'in' word, namespace, parameter name, keyword,
    /// operator, group line and group counter. Adding a color means adding a placeholder and an
    /// argument at the same position.
    /// </summary>
    private const string STR_Css = @"     body {{
        background-color: {0};
      }}
      p {{
        font-family: Arial;
        font-size: 0.75em;
      }}
      a {{
        font-family: Arial;
        font-size: 8;
        font-weight: bold;
      }}
      a:link, a:visited, a:active {{
        text-decoration: none;
      }}
      a:hover {{
        text-decoration: underline;
      }}
      a.typelink {{
        color: {1};
      }}
      a.memberlink {{
        color: {2};
      }}
      .filelink {{
        color: {3};
      }}
      span.notoutlined {{
        padding: 0pt 5pt;
      }}
      span.outlined {{
        border: 1px solid {4};
        padding: 0pt 5pt;
      }}
      span.externalcode {{
        color: {5};
        padding: 0pt 5pt;
      }}
      span.dot {{
        color: {6};
      }}
      span.comma {{
        color: {7};
      }}
      span.paren {{
        color: {8};
      }}
      span.inword {{
        color: {9};
      }}
      span.namespace {{
        color: {10};
      }}
      span.parametername {{
        color: {11};
      }}
      span.keyword {{
        color: {12};
      }}
      span.operator {{
        color: {13};
      }}
      table.callstack {{
        border-collapse:collapse;
        border:none;
        border-spacing: 0;
        font-size:12;
        vertical-align:middle;
      }}
      table.callstack td:first-child {{
        padding:0pt 5pt 0pt 0pt;
      }}
      table.callstack td:last-child {{
        padding:1pt 0pt 1pt 5pt
      }}
      table.callstack td.grouped {{
        padding:0pt 5pt 0pt 0pt;
        border-right:solid {14} 1.0pt;
        color: {15};
      }}
";
    /// <summary>
    /// The cell is emitted only on a group's first row, and its rowspan is the group's line count,
    /// so one cell spans the whole group. This variant shows the repeat count, for example "3 x".
    /// </summary>
    private const string STR_GroupColumnInfoFormat = "<td rowspan={0} class=\"grouped\" nowrap>{1} x</td>";
    /// <summary>
    /// Empty spanning cell for groups that do not repeat, which keeps the column layout the same as
    /// for repeated groups.
    /// </summary>
    private const string STR_GroupColumnNoInfoFormat = "<td rowspan={0} nowrap />";
    /// <summary>
    /// The href is the UNC-form path, then '*', then the line number, which the navigator's
    /// file-and-line branch parses. The visible text shows only the file name.
    /// </summary>
    private const string STR_LinkToFileFormat = "<span class=\"inword\"> in </span><a class=\"filelink\" href=\"{0}*{2}\">{1} line {2}</a>";
    /// <summary>
    /// Same as the plain file link, with the selection range added as a third '*' segment.
    /// </summary>
    private const string STR_LinkToFileWithSelectionFormat = "<span class=\"inword\"> in </span><a class=\"filelink\" href=\"{0}*{2}*{3}\">{1} line {2}</a>";
    /// <summary>
    /// Used when a line number is known but no file name could be found, so nothing is clickable.
    /// </summary>
    private const string STR_LineNumberFormat = "<span class=\"inword\"> in </span><span class=\"filelink\">line {0}</span>";

    private readonly CallStackOptions _Options;
    private readonly CallStackInfo _CallStack;

    public CallStackHtmlReportBuilder(CallStackOptions options, CallStackInfo callStack) {
      _CallStack = callStack;
      _Options = options;
    }
    /// <summary>
    /// ColorTranslator.ToHtml yields a "#RRGGBB" value or a named color, either of which the CSS
    /// can use directly.
    /// </summary>
    private string GetColor(ColorSetting color) {
      return ColorTranslator.ToHtml(color.Color);
    }
    /// <summary>
    /// Returns null for null input, and AppendFormat renders a null argument as an empty string.
    /// </summary>
    private static string HtmlEncode(object value) {
      if (value == null)
        return null;
      return WebUtility.HtmlEncode(value.ToString());
    }
    /// <summary>
    /// Writes nothing at all, not even an empty table, when there is no call stack or it has no
    /// frames.
    /// </summary>
    private void AddStackTrace(StringBuilder builder) {
      if (_CallStack == null || _CallStack.Count == 0)
        return;
      // CompactRecurrentStackLines decides whether recurring runs of frames are folded into one
      // group with a repeat count.
      IEnumerable<StackLineGroup> compactedCallStack = CallStackHelper.CompactCallStack(_CallStack, Options.CompactRecurrentStackLines);
      builder.AppendLine("<p><table class=\"callstack\">");
      foreach (StackLineGroup group in compactedCallStack)
        AddHtmlStackLineGroup(builder, group);
      builder.AppendLine("</table></p>");
    }
    /// <summary>
    /// Both branches emit the same rows and differ only in the first row's spanning cell.
    /// previousTypeInfo restarts at null in each group, so in tree view the first frame of every
    /// group repeats its type header.
    /// </summary>
    private void AddHtmlStackLineGroup(StringBuilder builder, StackLineGroup group) {
      if (group.RepeatCount == 1) {
        TypeInfo previousTypeInfo = null;
        for (int i = 0; i < group.StackLines.Count; i++) {
          StackLineInfo info = group.StackLines[i];
          builder.Append("<tr>");
          if (i == 0)
            builder.AppendFormat(STR_GroupColumnNoInfoFormat, group.StackLines.Count);
          // StartLineIndex + i is the index written into the links. The navigator looks the frame
          // up in the same call stack with it, so it must be the frame's position in the full
          // stack, not its position within the group.
          AddHtmlStackLine(builder, info, group.StartLineIndex + i, previousTypeInfo);
          builder.AppendLine("</tr>");
          previousTypeInfo = info.Type;
        }
      }
      else {
        TypeInfo previousTypeInfo = null;
        for (int i = 0; i < group.StackLines.Count; i++) {
          StackLineInfo info = group.StackLines[i];
          builder.Append("<tr>");
          if (i == 0)
            builder.AppendFormat(STR_GroupColumnInfoFormat, group.StackLines.Count, group.RepeatCount);
          AddHtmlStackLine(builder, info, group.StartLineIndex + i, previousTypeInfo);
          previousTypeInfo = info.Type;
          builder.AppendLine("</tr>");
        }
      }
    }
    /// <summary>
    /// Writes one cell. A null frame writes nothing.
    /// </summary>
    private void AddHtmlStackLine(StringBuilder builder, StackLineInfo stackLine, int lineIndex, TypeInfo previousTypeInfo) {
      if (stackLine == null)
        return;
      builder.Append("<td nowrap>");
      // Frames outside source code show only their static text, with no type, member or file
      // links.
      if (!stackLine.RefersToCode) {
        builder.Append("<span class=\"externalcode\">");
        builder.Append(HtmlEncode(stackLine.StaticInfo));
        builder.Append("</span></td>");
        return;
      }
      // The outline applies only when the frame asks for it and the OutlineLines option is on.
      bool lUseOutline = stackLine.NeedsOutline && Options.OutlineLines;
      if (Options.ShowStackInTreeView) {
        // In tree view the type name goes on its own line only when it differs from the previous
        // frame's type, and the member line below it is indented. For example, three consecutive
        // frames in one class show the class once.
        if (previousTypeInfo == null || !previousTypeInfo.Equals(stackLine.Type)) {
          builder.Append("<span class=\"notoutlined\">");
          AddHtmlTypeName(builder, lineIndex, stackLine.Type);
          builder.AppendLine("</span><br>");
        }
        builder.Append("&nbsp;&nbsp;&nbsp;&nbsp;");
        if (lUseOutline)
          builder.Append("<span class=\"outlined\">");
        else
          builder.Append("<span class=\"notoutlined\">");
      } else {
        if (lUseOutline)
          builder.Append("<span class=\"outlined\">");
        else
          builder.Append("<span class=\"notoutlined\">");
        AddHtmlTypeName(builder, lineIndex, stackLine.Type);
      }
      AddHtmlMemberName(builder, stackLine, lineIndex);
      AddHtmlLinkToFile(builder, stackLine);
      builder.AppendLine("</span></td>");
    }
    /// <summary>
    /// Array and pointer types recurse into their base type first and then append their suffix, so
    /// a pointer type prints the base name followed by '*'. Encoding happens before the dot and
    /// comma spans are inserted, so the inserted markup is not escaped.
    /// </summary>
    private void AddHtmlTypeName(StringBuilder builder, int stackLineIndex, TypeInfo type) {
      if (type == null)
        return;
      if (type.IsArray && type.BaseType != null) {
        AddHtmlTypeName(builder, stackLineIndex, type.BaseType);
        builder.AppendFormat("<span class=\"paren\">{0}</span>", HtmlEncode(type.ArrayString).Replace(".", "<span class=\"dot\">.</span>").Replace(",", "<span class=\"comma\">,</span>"));
        return;
      }
      if (type.IsPointer && type.BaseType != null) {
        AddHtmlTypeName(builder, stackLineIndex, type.BaseType);
        builder.AppendFormat("<span class=\"operator\">*</span>");
        return;
      }
      // Each dot of the namespace is wrapped in its own span so it takes the dot color.
      if (!string.IsNullOrEmpty(type.Namespace))
        builder.AppendFormat("<span class=\"namespace\">{0}</span><span class=\"dot\">.</span>", HtmlEncode(type.Namespace).Replace(".", "<span class=\"dot\">.</span>"));
      // The navigator needs all three href segments and resolves the type id against the frame at
      // that index.
      builder.AppendFormat("<a class=\"typelink\" href=\"Type*{1}*{2}\">{0}</a>", HtmlEncode(type.Name), stackLineIndex, HtmlEncode(type.Id));
      if (type.IsGeneric)
        AddHtmlGenericArguments(builder, stackLineIndex, type.GenericArguments);
    }
    /// <summary>
    /// An empty list writes nothing, not even angle brackets. Two arguments A and B give "&lt;A,
    /// B&gt;", each rendered recursively through AddHtmlTypeName.
    /// </summary>
    private void AddHtmlGenericArguments(StringBuilder builder, int stackLineIndex, IList<TypeInfo> genericArguments) {
      for (int i = 0; i < genericArguments.Count; i++) {
        if (i == 0)
          builder.Append("<span class=\"paren\">&lt;</span>");
        AddHtmlTypeName(builder, stackLineIndex, genericArguments[i]);
        if (i == genericArguments.Count - 1)
          builder.Append("<span class=\"paren\">&gt;</span>");
        else
          builder.Append("<span class=\"comma\">, </span>");
      }
    }
    private void AddHtmlMemberName(StringBuilder builder, StackLineInfo stackLine, int stackLineIndex) {
      // The member href is "Member*frame index". The navigator finds the member from the frame
      // alone, so no name is carried.
      builder.AppendFormat("<span class=\"dot\">.</span><a class=\"memberlink\" href=\"Member*{1}\">{0}</a>", HtmlEncode(stackLine.MemberName), stackLineIndex);      
      if (stackLine.MemberIsGeneric)
        AddHtmlGenericArguments(builder, stackLineIndex, stackLine.MemberGenericArguments);
      // Anonymous methods get an extra link after the containing member, named with the frame's
      // counter, for example AnonymousMethod__2.
      if (stackLine.IsAnonymousMethodCall)
        builder.AppendFormat("<span class=\"dot\">.</span><a class=\"memberlink\" href=\"AnonymousMethod*{1}\">AnonymousMethod__{0}</a>", HtmlEncode(stackLine.AnonymousMethodCounter), stackLineIndex);
      if (stackLine.IsIndexerCall)
        builder.Append("<span class=\"paren\">[</span>");
      else
        builder.Append("<span class=\"paren\">(</span>");
      // An iterator frame without known parameters shows "?" between the brackets instead of an
      // empty list.
      if (stackLine.IsIteratorMethodCall && !stackLine.MemberHasParameters)
        builder.Append("<span class=\"paren\">?</span>");
      else if (stackLine.MemberHasParameters) {
        for (int i = 0; i < stackLine.Parameters.Count; i++) {
          ParameterInfo parameter = stackLine.Parameters[i];
          if (parameter.IsRef)
            builder.AppendFormat("<span class=\"keyword\">ref </span>");
          else if (parameter.IsOut)
            builder.AppendFormat("<span class=\"keyword\">out </span>");
          AddHtmlTypeName(builder, stackLineIndex, parameter.Type);
          // The space before the name is written only when the parameter has a type, so a
          // parameter with no type shows just its name.
          builder.AppendFormat("<span class=\"parametername\">{1}{0}</span>", HtmlEncode(parameter.Name), (parameter.Type != null) ? " " : string.Empty);
          if(i < stackLine.Parameters.Count - 1)
            builder.Append("<span class=\"comma\">, </span>");          
        }
      }
      if (stackLine.IsIndexerCall)
        builder.Append("<span class=\"paren\">]</span>");
      else
        builder.Append("<span class=\"paren\">)</span>");
    }
    /// <summary>
    /// With neither a file name nor a line number, nothing is written. With a line number, the
    /// helper guesses a file; if that also fails, only the line number text is written.
    /// </summary>
    private void AddHtmlLinkToFile(StringBuilder builder, StackLineInfo stackLine) {
      string fileName = stackLine.FileName;
      if (string.IsNullOrEmpty(fileName)) {
        if (!stackLine.LineNumber.HasValue)
          return;
        fileName = CallStackHelper.GuessFileName(stackLine);
      }
      if (string.IsNullOrEmpty(fileName)) {
        builder.AppendFormat(STR_LineNumberFormat, stackLine.LineNumber);
        return;
      }
      // An empty selection range gives the link with path and line only. Otherwise the range
      // follows them as a third '*' segment.
      if (stackLine.SelectionRange.IsEmpty)
        builder.AppendFormat(STR_LinkToFileFormat, HtmlEncode(ConvertPathToUNC(fileName)), HtmlEncode(Path.GetFileName(fileName)), stackLine.LineNumber);
      else
        builder.AppendFormat(STR_LinkToFileWithSelectionFormat, HtmlEncode(ConvertPathToUNC(fileName)), HtmlEncode(Path.GetFileName(fileName)), stackLine.LineNumber, HtmlEncode(stackLine.SelectionRange));
    }
    /// <summary>
    /// Rewrites a drive path into a local administrative-share UNC path that the navigator converts
    /// back. For "C:\src\a.cs" the volume separator is at index 1, the drive is 'C' and the
    /// remainder is "\src\a.cs", giving a share path ending in "C$\src\a.cs". Paths without a
    /// volume separator are returned unchanged, and the drive letter is always taken from the first
    /// character.
    /// </summary>
    private string ConvertPathToUNC(string path) {
      int separatorIndex = path.IndexOf(Path.VolumeSeparatorChar);
      if (separatorIndex < 0)
        return path;
      char disk = path[0];
      path = path.Substring(separatorIndex + 1);
      return string.Format("\\\\127.0.0.1\\{0}${1}", disk, path);
    }
    /// <summary>
    /// Each color property looks up its setting by name on every read, so the names must match
    /// entries of the call stack color settings.
    /// </summary>
    private CallStackColorSettings Colors { get { return Options.CallStackColors; } }
    private string FileNameColor { get { return GetColor(Colors["Call Stack.File name"]); } }
    private string BackgroundColor { get { return GetColor(Colors["Main.Background"]); } }
    private string TypeColor { get { return GetColor(Colors["Call Stack.Type"]); } }
    private string MemberColor { get { return GetColor(Colors["Call Stack.Member name"]); } }
    private string NamespaceColor { get { return GetColor(Colors["Call Stack.Namespace"]); } }
    private string DotColor { get { return GetColor(Colors["Delimiters.Dot"]); } }
    private string CommaColor { get { return GetColor(Colors["Delimiters.Comma"]); } }
    private string ParensColor { get { return GetColor(Colors["Delimiters.Parens"]); } }
    private string GroupLineColor { get { return GetColor(Colors["Main.Group line"]); } }
    private string GroupCountColor { get { return GetColor(Colors["Main.Group counter"]); } }
    private string InColor { get { return GetColor(Colors["Delimiters.'in' word"]); } }
    private string ParameterNameColor { get { return GetColor(Colors["Call Stack.Parameter name"]); } }
    private string KeywordColor { get { return GetColor(Colors["Main.Keyword"]); } }
    private string OperatorColor { get { return GetColor(Colors["Delimiters.Operator"]); } }
    private string ExternalCodeFrameColor { get { return GetColor(Colors["Call Stack.External code"]); } }
    private string StackTraceLineOutlineColor { get { return GetColor(Colors["Main.Line outline"]); } }
    #region IHtmlContentBuilder Members
    /// <summary>
    /// The argument order must match the numbered placeholders in STR_Css.
    /// </summary>
    public void AppendCss(StringBuilder builder) {
      builder.AppendFormat(STR_Css, BackgroundColor, TypeColor, MemberColor, FileNameColor, 
        StackTraceLineOutlineColor, ExternalCodeFrameColor, DotColor, CommaColor, ParensColor, 
        InColor, NamespaceColor, ParameterNameColor, KeywordColor, OperatorColor,
        GroupLineColor, GroupCountColor);
    }
    public void AppendBody(StringBuilder builder) {
      AddStackTrace(builder);
    }
    #endregion
    public CallStackOptions Options {
      get { return _Options; }
    }

  }
}
