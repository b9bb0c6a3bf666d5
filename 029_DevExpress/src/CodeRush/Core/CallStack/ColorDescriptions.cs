/*
 * Display captions for the call stack colors. Every constant here has a same-named one in
 * ColorNames whose value is a group prefix, a dot and this caption, so renaming a caption means
 * renaming its full name there too.
 */
using System;

namespace DevExpress.CodeRush.Core.CallStack {
  /// <summary>
  /// Specifies color name constants that are displayed in the Color panel of the Options Editor window.
  /// </summary>
  public static class ColorDescriptions {
    /// <summary>
    /// Its full name in ColorNames is "Main.Background".
    /// </summary>
    public const string Background = "Background";
    public const string FileName = "File name";
    public const string Type = "Type";
    public const string Member = "Member name";
    public const string Namespace = "Namespace";
    public const string Dot = "Dot";
    public const string Comma = "Comma";
    public const string Parens = "Parens";
    public const string In = "'in' word";
    public const string ParameterName = "Parameter name";
    public const string ExternalCodeFrame = "External code";
    public const string GroupLine = "Group line";
    public const string GroupCount = "Group counter";
    public const string StackTraceLineOutline = "Line outline";
    public const string Keyword = "Keyword";
    public const string Operator = "Operator";
  }
}
