// Stand-in for the IDE's HTML formatting (the IDE can't run here): a buffer of an HTML file or an ASP.NET page names
// this HTML language service (IVsTextLines.GetLanguageServiceID), and its format of a span (IVsLanguageTextOps.Format,
// which the core calls on the markup a refactoring writes) lays the span out as the IDE's HTML formatter does with its
// default rules: each line indented one level past the line that opens its element (the children of <html> at the
// margin, an end tag under its start tag, closing the elements left open within it; in a <style> or <script> element by
// the depth of its braces too), one space between a tag's attributes and none before its '>', and a block tag that
// follows another tag on its line put on a line of its own.
// The indent unit is that of the editor's HTML page (DTE.Properties["TextEditor", "HTML"]). The rest is the C# and
// Visual Basic services' (LanguageService): the span read from the buffer, the changes written through its ReplaceLines.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis.Text;
using RoslynTextSpan = Microsoft.CodeAnalysis.Text.TextSpan;

namespace IdeHost
{
	/// <summary>A language service of the IDE (IVsLanguageInfo, IVsLanguageTextOps) for HTML and ASP.NET pages.</summary>
	public class HtmlLanguageService : LanguageService
	{
		public static readonly Guid Html = new Guid("{58E975A0-F8FE-11D2-A6AE-00104BCC7269}");
		public static readonly string[] Extensions = { ".htm", ".html", ".aspx", ".ascx", ".master" };
		static readonly Regex StartTag = new Regex(@"\G<(/?)([\w:.-]+)((?:[^>""']|""[^""]*""|'[^']*')*?)(/?)>");
		static readonly Regex Directive = new Regex(@"\G<%@\s*[\w:.-]+((?:[^%""']|""[^""]*""|'[^']*')*?)\s*%>");
		static readonly Regex Gap = new Regex(@"(?<=\u0001)(?=[\w:-])|(?<=\S)[ \t]+$|(?<=\S)([ \t]{2,}|\t)");
		static readonly string[] NoContent = { "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "wbr" };
		static readonly string[] Inline = { "a", "abbr", "b", "br", "button", "cite", "code", "em", "font", "i", "img", "input", "label", "q", "s", "select", "small", "span", "strong", "sub", "sup", "textarea", "u" };

		public HtmlLanguageService(Dte dte) : base("HTML", string.Join(";", Extensions), null, dte) { }

		/// <summary>The changes that lay the span's lines out: indents, the spaces between attributes, line breaks.</summary>
		protected override IEnumerable<TextChange> FormattingChanges(SourceText source, RoslynTextSpan span, string newLine)
		{
			string text = source.ToString();
			// The indents (in columns) of the lines that open the elements that are open (and their names), and of the line being read.
			List<int> open = new List<int>();
			List<string> names = new List<string>();
			int braces = 0, lineIndent = 0, unit = Convert.ToInt32(Option("IndentSize")), tabSize = Math.Max(1, Convert.ToInt32(Option("TabSize")));
			string raw = null;
			bool lineStart = true;
			for (int i = 0; i < text.Length && i <= span.End; )
			{
				if (lineStart)
				{
					lineStart = false;
					int code = i;
					for (lineIndent = 0; code < text.Length && (text[code] == ' ' || text[code] == '\t'); code++)
						lineIndent = text[code] == ' ' ? lineIndent + 1 : (lineIndent / tabSize + 1) * tabSize;
					if (code < text.Length && text[code] != '\r' && text[code] != '\n' && (i > span.Start || span.Start == 0) && i < span.End)
					{
						bool closes = raw != null ? text[code] == '}' || string.Compare(text, code, "</" + raw, 0, raw.Length + 2, true) == 0 : string.CompareOrdinal(text, code, "</", 0, 2) == 0;
						int top = raw == null && closes && StartTag.IsMatch(text, code) ? Opener(names, StartTag.Match(text, code).Groups[2].Value.ToLowerInvariant()) : open.Count - 1;
						lineIndent = Math.Max(0, (open.Count > 0 ? open[top] + unit : 0) + (braces - (closes ? 1 : 0)) * unit);
						string indent = Indent(0, lineIndent);
						if (indent != text.Substring(i, code - i))
							yield return new TextChange(new RoslynTextSpan(i, code - i), indent);
					}
					i = code;
					continue;
				}
				char c = text[i];
				if (c == '\n')
				{
					lineStart = true;
					i++;
				}
				else if (raw != null)
				{
					// The text of a <style> or <script> element, up to its end tag.
					if (c == '<' && string.Compare(text, i, "</" + raw, 0, raw.Length + 2, true) == 0)
					{
						raw = null;
						braces = 0;
						continue;
					}
					if (c == '{')
						braces++;
					else if (c == '}')
						braces = Math.Max(0, braces - 1);
					i++;
				}
				else if (c == '<' && Directive.IsMatch(text, i))
				{
					// A server directive's attributes: one space between them, as a tag's.
					Group attributes = Directive.Match(text, i).Groups[1];
					foreach (Match gap in Gap.Matches(Outside(attributes.Value)))
					{
						int at = attributes.Index + gap.Index;
						if (at >= span.Start && at + gap.Length <= span.End && text.Substring(at, gap.Length) != " ")
							yield return new TextChange(new RoslynTextSpan(at, gap.Length), " ");
					}
					Skip(text, ref i, "<%", "%>");
				}
				else if (c == '<' && Skip(text, ref i, "<!--", "-->") || c == '<' && Skip(text, ref i, "<%", "%>") || c == '<' && Skip(text, ref i, "<!", ">") || c == '<' && Skip(text, ref i, "<?", "?>"))
					continue;
				else if (c == '<' && StartTag.IsMatch(text, i))
				{
					Match tag = StartTag.Match(text, i);
					string name = tag.Groups[2].Value.ToLowerInvariant();
					bool end = tag.Groups[1].Length > 0;
					bool counted = name != "html" && tag.Groups[4].Length == 0 && Array.IndexOf(NoContent, name) < 0;
					int top = Opener(names, name);
					// A block tag right after another tag's '>' (but an element's own end tag) starts a line of its own.
					if (i > span.Start && i <= span.End && text[i - 1] == '>' && Array.IndexOf(Inline, name) < 0 && !(end && OwnStartTagBefore(text, i, name)))
					{
						lineIndent = open.Count == 0 ? 0 : end && counted ? open[top] : open[open.Count - 1] + unit;
						yield return new TextChange(new RoslynTextSpan(i, 0), newLine + Indent(0, lineIndent));
					}
					if (counted && !end)
					{
						open.Add(lineIndent);
						names.Add(name);
					}
					else if (counted && open.Count > 0)
					{
						open.RemoveRange(top, open.Count - top);
						names.RemoveRange(top, names.Count - top);
					}
					// The attributes: one space between them, none before the tag's end.
					if (!end && tag.Index + tag.Length > span.Start && tag.Index < span.End)
						foreach (Match gap in Gap.Matches(Outside(text.Substring(i, tag.Groups[3].Index + tag.Groups[3].Length - i)), tag.Groups[3].Index - i))
						{
							int at = i + gap.Index;
							string spacing = at + gap.Length == tag.Groups[3].Index + tag.Groups[3].Length && tag.Groups[4].Length == 0 ? string.Empty : " ";
							if (at >= span.Start && at + gap.Length <= span.End && text.Substring(at, gap.Length) != spacing)
								yield return new TextChange(new RoslynTextSpan(at, gap.Length), spacing);
						}
					if (!end && tag.Groups[4].Length == 0 && (name == "style" || name == "script"))
						raw = name;
					i += tag.Length;
				}
				else
					i++;
			}
		}

		/// <summary>Moves past a comment, a server block or a declaration that starts at the index.</summary>
		static bool Skip(string text, ref int index, string start, string end)
		{
			if (string.CompareOrdinal(text, index, start, 0, start.Length) != 0)
				return false;
			int close = text.IndexOf(end, index + start.Length, StringComparison.Ordinal);
			index = close < 0 ? text.Length : close + end.Length;
			return true;
		}

		/// <summary>The open element an end tag of the name closes, with the elements left open within it: the last of that name, else the last.</summary>
		static int Opener(List<string> names, string name)
		{
			int at = names.LastIndexOf(name);
			return at < 0 ? names.Count - 1 : at;
		}

		/// <summary>True where the tag before the end tag at the index is its element's start tag (an element with no content).</summary>
		static bool OwnStartTagBefore(string text, int index, string name)
		{
			int open = text.LastIndexOf('<', index - 1);
			return open >= 0 && Regex.IsMatch(text.Substring(open, index - open), @"^<" + Regex.Escape(name) + @"\b", RegexOptions.IgnoreCase);
		}

		/// <summary>A tag's text with each quoted value blanked out (\u0001), so that only the gaps between them match.</summary>
		static string Outside(string attributes)
		{
			return Regex.Replace(attributes, @"""[^""]*""|'[^']*'", m => new string('\u0001', m.Length));
		}
	}
}
