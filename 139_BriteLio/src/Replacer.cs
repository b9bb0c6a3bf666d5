/*
 * Applies one TagHandler to a string. Its pattern runs with Singleline, so attribute values and
 * enclosed content may span lines, and each match becomes a TagArguments passed to the handler. A
 * non-null result is spliced back in, replacing either the whole match or only one attribute's
 * value; a null result leaves the match untouched. Matches are handled from last to first, so a
 * replacement that changes the string length never shifts the indexes of matches not yet handled.
 */
using System;
using System.Text.RegularExpressions;

namespace BriteLio {
  public class Replacer {
    const string STR_InvalidAttributeList = "Invalid attribute list in tag ";

    const string STR_Content = "content";
    const string STR_Value = "value";
    const string STR_Name = "name";

    private Replacer() {
    }

    /// <summary>
    /// Returns the position of the first name capture that equals name exactly, or -1 for a null
    /// argument or no match. That position is also the index of the paired value capture.
    /// </summary>
    static int GetCapture(Group group, string name) {
      if (group == null || name == null)
        return -1;
      for (int i = 0; i < group.Captures.Count; i++) {
        if (group.Captures[i].Value == name)
          return i;
      }
      return -1;
    }

    static string ReplaceMatches(MatchCollection matches, TagHandler handler, string content) {
      string source = content;
      TagArguments args = new TagArguments();
      for (int i = matches.Count - 1; i >= 0; i--) {
        args.Attributes.Clear();
        Group gName = matches[i].Groups[STR_Name];
        Group gValue = matches[i].Groups[STR_Value];
        args.Contents = matches[i].Groups[STR_Content].Value;
        if (gName.Captures.Count != gValue.Captures.Count)
          throw new Exception(STR_InvalidAttributeList + handler.Name);
        for (int j = 0; j < gName.Captures.Count; j++)
          args.Attributes.Add(gName.Captures[j].Value, gValue.Captures[j].Value);
        TagHandleResult result = handler.Apply(args);
        if (result != null) {
          int startIndex = matches[i].Index;
          int length = matches[i].Length;
          if (result.ReplaceType == ReplaceType.AttributeValue) {
            int itemIndex = GetCapture(gName, result.AttributeName);
            // Worked example: for [img file="a.png" /] found at index 10, the value capture a.png
            // sits at 21 with length 5. Only those five characters are replaced and the quotes
            // stay. An unknown attribute name leaves the whole tag unchanged.
            if (itemIndex < 0 || itemIndex >= gValue.Captures.Count)
              continue;
            Capture cap = gValue.Captures[itemIndex];
            startIndex = cap.Index;
            length = cap.Length;
          }
          source = source.Remove(startIndex, length).Insert(startIndex, result.Source);
        }
      }
      return source;
    }

    static string ReplaceTag(TagHandler handler, string text) {
      if (handler == null)
        return text;
      string source = text;
      string pattern = handler.Pattern;
      MatchCollection matches = Regex.Matches(source, pattern, RegexOptions.Singleline);
      return ReplaceMatches(matches, handler, source);
    }

    public static string Run(string content, TagHandler handler) {
      if (handler == null)
        return content;
      return ReplaceTag(handler, content);
    }
  }
}
