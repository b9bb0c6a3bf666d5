// Stand-in for the IDE's C++ language service (the IDE can't run here): a buffer of a C or C++ file names it
// (IVsTextLines.GetLanguageServiceID), and its format of a span (IVsLanguageTextOps.Format, which the core calls on
// the code a refactoring writes) re-indents each line of the span, as the IDE's C++ format does with its default
// rules: by the depth of braces at the line's start, counted from the file's start past comments, string and character
// literals and preprocessor lines; a line opening with `}`, an access label or a case label one level out; the statement
// below a header with no brace (if, else, for, while, do) one level in. The indent
// unit is that of the editor's C/C++ page (DTE.Properties["TextEditor", "C/C++"]). The rest is the C# and Visual
// Basic services' (LanguageService): the span read from the buffer, the changes written through its ReplaceLines.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis.Text;
using RoslynTextSpan = Microsoft.CodeAnalysis.Text.TextSpan;

namespace IdeHost
{
	/// <summary>A language service of the IDE (IVsLanguageInfo, IVsLanguageTextOps) for C and C++.</summary>
	public class CppLanguageService : LanguageService
	{
		public static readonly Guid Cpp = new Guid("{B2F072B0-ABC1-11D0-9D62-00C04FD9DFD9}");
		public static readonly string[] Extensions = { ".cpp", ".cc", ".c", ".h", ".hpp" };
		static readonly Regex Label = new Regex(@"^((public|protected|private)\s*:(?!:)|case\b|default\s*:(?!:))");
		static readonly Regex Header = new Regex(@"^((if|while|for)\s*\(.*\)|else(\s+if\s*\(.*\))?|do)\s*(//.*)?$");

		public CppLanguageService(Dte dte) : base("C/C++", string.Join(";", Extensions), null, dte) { }

		/// <summary>The indents of the span's lines (a last line the span only reaches the start of aside).</summary>
		protected override IEnumerable<TextChange> FormattingChanges(SourceText source, RoslynTextSpan span, string newLine)
		{
			int depth = 0, headers = 0;
			bool inComment = false;
			foreach (TextLine line in source.Lines)
			{
				if (line.Start > span.End || (line.Start == span.End && line.Start > span.Start))
					yield break;
				string text = line.ToString();
				string code = text.TrimStart();
				int indentLength = text.Length - code.Length;
				if (line.End >= span.Start && !inComment && code.Length > 0 && code[0] != '#')
				{
					string indent = Indent(Math.Max(0, (code[0] == '}' || Label.IsMatch(code) ? depth - 1 : depth) + (code[0] == '{' ? 0 : headers)));
					if (indent != text.Substring(0, indentLength))
						yield return new TextChange(new RoslynTextSpan(line.Start, indentLength), indent);
				}
				if (!inComment && code.StartsWith("#"))
					continue;
				if (!inComment && code.Length > 0)
					headers = Header.IsMatch(code) ? headers + 1 : 0;
				for (int i = 0; i < text.Length; i++)
				{
					char c = text[i], next = i + 1 < text.Length ? text[i + 1] : '\0';
					if (inComment)
					{
						if (c == '*' && next == '/')
						{
							inComment = false;
							i++;
						}
					}
					else if (c == '/' && next == '/')
						break;
					else if (c == '/' && next == '*')
					{
						inComment = true;
						i++;
					}
					else if (c == '"' || c == '\'')
					{
						for (i++; i < text.Length && text[i] != c; i++)
							if (text[i] == '\\')
								i++;
					}
					else if (c == '{')
						depth++;
					else if (c == '}')
						depth--;
				}
			}
		}
	}
}
