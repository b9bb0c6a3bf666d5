/*
 * Full color names for the call stack, each a group, a dot and the caption kept under the same
 * field name in ColorDescriptions. Three groups are used: Main for background, grouping, outline
 * and keywords, Call Stack for frame text, and Delimiters for punctuation and the 'in' word.
 */
using System;

namespace DevExpress.CodeRush.Core.CallStack {
  /// <summary>
  /// Specifies color name constants that are displayed in the xrefColorEditor.
  /// </summary>
  public static class ColorNames {
    public const string Background = "Main.Background";
    public const string FileName = "Call Stack.File name";
    public const string Type = "Call Stack.Type";
    public const string Member = "Call Stack.Member name";
    public const string Namespace = "Call Stack.Namespace";
    public const string Dot = "Delimiters.Dot";
    public const string Comma = "Delimiters.Comma";
    public const string Parens = "Delimiters.Parens";
    public const string In = "Delimiters.'in' word";
    public const string ParameterName = "Call Stack.Parameter name";
    public const string ExternalCodeFrame = "Call Stack.External code";
    public const string GroupLine = "Main.Group line";
    public const string GroupCount = "Main.Group counter";
    public const string StackTraceLineOutline = "Main.Line outline";
    public const string Keyword = "Main.Keyword";
    /// <summary>
    /// Operator sits under Delimiters, while Keyword sits under Main.
    /// </summary>
    public const string Operator = "Delimiters.Operator";
  }
}
