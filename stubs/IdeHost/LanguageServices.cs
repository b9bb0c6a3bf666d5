// Stand-in for the IDE's C# and Visual Basic language services (the IDE can't run here): a buffer
// of a .cs or .vb file names its language's service (IVsTextLines.GetLanguageServiceID), and the
// service formats a span of the buffer when the core asks (IVsLanguageTextOps.Format, which the
// core calls on the code a refactoring or another edit writes), as the IDE's editor does: Roslyn's
// formatter lays the lines of the span out, with the tab settings of the language's page of the
// text editor options (DTE.Properties["TextEditor", language]). The edits go into the buffer
// through its own ReplaceLines, so its markers and change sinks follow them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Formatting;
using Microsoft.CodeAnalysis.Options;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using Microsoft.VisualStudio.TextManager.Interop;
using RoslynTextSpan = Microsoft.CodeAnalysis.Text.TextSpan;
using TextSpan = Microsoft.VisualStudio.TextManager.Interop.TextSpan;

namespace IdeHost
{
	public partial class TextLines
	{
		/// <summary>The language service of the document's language; empty for a language no service here formats.</summary>
		public Guid LanguageService;
	}

	public partial class LineMarker
	{
		/// <summary>The marker as the core holds it (IVsTextLineMarker, IVsTextMarker).</summary>
		public IVsTextLineMarker Proxy;

		/// <summary>Puts the marker over the span a change moved it to; true when it moved.</summary>
		public bool Move(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex)
		{
			TextSpan old = Span;
			ResetSpan(iStartLine, iStartIndex, iEndLine, iEndIndex);
			return old.iStartLine != iStartLine || old.iStartIndex != iStartIndex || old.iEndLine != iEndLine || old.iEndIndex != iEndIndex;
		}

		/// <summary>Tells the marker's client that an edit moved it, as the editor does (IVsTextMarkerClient.OnAfterMarkerChange).</summary>
		public void NotifyMoved()
		{
			if (_Client != null && Proxy != null)
				_Client.OnAfterMarkerChange((IVsTextMarker)Proxy);
		}
	}

	/// <summary>A language service of the IDE (IVsLanguageInfo, IVsLanguageTextOps) for C# or Visual Basic.</summary>
	public class LanguageService
	{
		public static readonly Guid CSharp = new Guid("{694DD9B6-B865-4C5B-AD85-86356E9C88DC}");
		public static readonly Guid Basic = new Guid("{E34ACDC0-BAAE-11D0-88BF-00A0C9110049}");
		static Workspace _Workspace;

		readonly string _Name;
		readonly string _Extension;
		readonly string _RoslynLanguage;
		readonly Dte _Dte;

		public LanguageService(string name, string extension, string roslynLanguage, Dte dte)
		{
			_Name = name;
			_Extension = extension;
			_RoslynLanguage = roslynLanguage;
			_Dte = dte;
		}

		/// <summary>The language service of a file, by its extension (empty when none).</summary>
		public static Guid ForFile(string path)
		{
			string extension = Path.GetExtension(path).ToLowerInvariant();
			return extension == ".cs" ? CSharp : extension == ".vb" ? Basic : Array.IndexOf(CppLanguageService.Extensions, extension) >= 0 ? CppLanguageService.Cpp
				: Array.IndexOf(HtmlLanguageService.Extensions, extension) >= 0 ? HtmlLanguageService.Html : Guid.Empty;
		}

		public int GetLanguageName(out string bstrName) { bstrName = _Name; return 0; }
		public int GetFileExtensions(out string pbstrExtensions) { pbstrExtensions = _Extension; return 0; }

		protected object Option(string name)
		{
			return _Dte.get_Properties("TextEditor", _Name).Item(name).Value;
		}

		/// <summary>The indent of a depth (past a number of columns), in tabs or spaces as the editor's page of the language sets them.</summary>
		protected string Indent(int depth, int columns = 0)
		{
			int width = columns + depth * Convert.ToInt32(Option("IndentSize"));
			if (!Convert.ToBoolean(Option("InsertTabs")))
				return new string(' ', width);
			int tabSize = Math.Max(1, Convert.ToInt32(Option("TabSize")));
			return new string('\t', width / tabSize) + new string(' ', width % tabSize);
		}

		/// <summary>
		/// Lays out the lines of the span (0-based lines and indexes) as the language's formatter does,
		/// with the editor's tab settings of the language.
		/// </summary>
		public int Format(IVsTextLayer pTextLayer, TextSpan[] ptsSel)
		{
			if (pTextLayer == null || ptsSel == null || ptsSel.Length == 0)
				return HResult.E_INVALIDARG;
			int lastLine, lastIndex;
			string text;
			pTextLayer.GetLastLineIndex(out lastLine, out lastIndex);
			int hr = pTextLayer.GetLineText(0, 0, lastLine, lastIndex, out text);
			if (hr != 0)
				return hr;
			SourceText source = SourceText.From(text);
			TextSpan span = ptsSel[0];
			if (span.iStartLine < 0 || span.iEndLine >= source.Lines.Count)
				return HResult.E_INVALIDARG;
			// From the end of the line before the span's first line, so that the line's indent is laid out with the rest
			// (Roslyn lays out the white space before a token only where the span holds where it starts: an empty indent
			// starts at the line's start).
			int start = span.iStartLine > 0 ? source.Lines[span.iStartLine - 1].End : source.Lines[span.iStartLine].Start;
			int end = Math.Min(source.Lines[span.iEndLine].Start + span.iEndIndex, source.Lines[span.iEndLine].End);
			if (end < start)
				return HResult.E_INVALIDARG;
			List<TextChange> changes = new List<TextChange>(FormattingChanges(source, RoslynTextSpan.FromBounds(start, end), text.Contains("\r\n") ? "\r\n" : "\n"));
			// The last change first, so that the positions of the others still hold.
			changes.Sort((a, b) => b.Span.Start.CompareTo(a.Span.Start));
			foreach (TextChange change in changes)
			{
				// A change that keeps its line breaks is made line by line, as the editor makes only what differs, so that
				// a marker at the start of a line within it stays on its line.
				string[] olds = source.ToString(change.Span).Split('\n'), news = (change.NewText ?? string.Empty).Split('\n');
				if (olds.Length != news.Length)
				{
					olds = new[] { source.ToString(change.Span) };
					news = new[] { change.NewText ?? string.Empty };
				}
				for (int i = olds.Length - 1, at = change.Span.End; i >= 0; at -= olds[i].Length + 1, i--)
				{
					LinePosition from = source.Lines.GetLinePosition(at - olds[i].Length);
					LinePosition to = source.Lines.GetLinePosition(at - (i < olds.Length - 1 && olds[i].EndsWith("\r") ? 1 : 0));
					string newText = i < olds.Length - 1 ? news[i].TrimEnd('\r') : news[i];
					IntPtr buffer = Marshal.StringToCoTaskMemUni(newText);
					try
					{
						hr = pTextLayer.ReplaceLines(from.Line, from.Character, to.Line, to.Character, buffer, newText.Length, null);
					}
					finally
					{
						Marshal.FreeCoTaskMem(buffer);
					}
					if (hr != 0)
						return hr;
				}
			}
			return 0;
		}

		/// <summary>
		/// The changes that lay out the lines of the span, as Roslyn's formatter of the language makes them: to the end of
		/// its last line, so that what follows the span there (a closing brace after the inserted code) is laid out with it.
		/// </summary>
		protected virtual IEnumerable<TextChange> FormattingChanges(SourceText source, RoslynTextSpan span, string newLine)
		{
			span = RoslynTextSpan.FromBounds(span.Start, source.Lines.GetLineFromPosition(span.End).End);
			SyntaxNode root = _RoslynLanguage == LanguageNames.CSharp
				? Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(source).GetRoot()
				: Microsoft.CodeAnalysis.VisualBasic.VisualBasicSyntaxTree.ParseText(source).GetRoot();
			// A Visual Basic type written on one line is laid out over lines, as the C# formatter lays out a type's braces:
			// the colons before its members and its End statement become line breaks, and the lines are laid out after.
			List<TextChange> breaks = new List<TextChange>();
			foreach (SyntaxTrivia colon in _RoslynLanguage == LanguageNames.VisualBasic ? root.DescendantTrivia(span) : new SyntaxTrivia[0])
			{
				SyntaxToken next = colon.Token.GetNextToken();
				TypeBlockSyntax type = next.Parent == null ? null : next.Parent.FirstAncestorOrSelf<TypeBlockSyntax>();
				if (colon.IsKind(SyntaxKind.ColonTrivia) && type != null && (type.EndBlockStatement.SpanStart == next.SpanStart || type.Members.Any(m => m.SpanStart == next.SpanStart)))
					breaks.Add(new TextChange(colon.Span, newLine));
			}
			if (breaks.Count > 0)
			{
				SourceText broken = source.WithChanges(breaks);
				return broken.WithChanges(FormattingChanges(broken, RoslynTextSpan.FromBounds(span.Start, span.End + broken.Length - source.Length), newLine)).GetTextChanges(source);
			}
			Workspace workspace = _Workspace ?? (_Workspace = new AdhocWorkspace());
#pragma warning disable CS0618 // the per-language options of the workspace's option set are what the formatter reads
			OptionSet options = workspace.Options
				.WithChangedOption(FormattingOptions.UseTabs, _RoslynLanguage, Convert.ToBoolean(Option("InsertTabs")))
				.WithChangedOption(FormattingOptions.TabSize, _RoslynLanguage, Convert.ToInt32(Option("TabSize")))
				.WithChangedOption(FormattingOptions.IndentationSize, _RoslynLanguage, Convert.ToInt32(Option("IndentSize")))
				.WithChangedOption(FormattingOptions.NewLine, _RoslynLanguage, newLine);
#pragma warning restore CS0618
			return Formatter.GetFormattedTextChanges(root, span, workspace, options);
		}
	}

	public partial class Ide
	{
		/// <summary>The C#, Visual Basic, C++ and HTML language services, by the ids the IDE's install registers them under.</summary>
		void AddLanguageServices()
		{
			_Services.Add(LanguageService.CSharp, ComStandIn.Create<IVsLanguageInfo>(new LanguageService("CSharp", ".cs", LanguageNames.CSharp, _Dte), typeof(IVsLanguageTextOps)));
			_Services.Add(LanguageService.Basic, ComStandIn.Create<IVsLanguageInfo>(new LanguageService("Basic", ".vb", LanguageNames.VisualBasic, _Dte), typeof(IVsLanguageTextOps)));
			_Services.Add(CppLanguageService.Cpp, ComStandIn.Create<IVsLanguageInfo>(new CppLanguageService(_Dte), typeof(IVsLanguageTextOps)));
			_Services.Add(HtmlLanguageService.Html, ComStandIn.Create<IVsLanguageInfo>(new HtmlLanguageService(_Dte), typeof(IVsLanguageTextOps)));
		}
	}
}
