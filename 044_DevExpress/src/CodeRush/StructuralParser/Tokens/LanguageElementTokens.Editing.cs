using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The Organize Members rule's members: formatting cut and pasted by position, comments and regions added, empty lines.</summary>
	public partial class LanguageElementTokens
	{
		public LanguageElementTokens(FormattingTokenType type, FormattingElementCollection elements)
		{
			if (elements == null)
				return;
			foreach (FormattingElements formatting in elements)
				Add(type, formatting);
		}

		/// <summary>
		/// The token a rule names by a kind the parser doesn't record as such: the body's start is the opening
		/// brace, else the first token; an item's attribute parentheses (the end of its details) its last token.
		/// </summary>
		Entry FindStandIn(FormattingTokenType type, int index)
		{
			if (index != 0 || _Entries.Count == 0)
				return null;
			switch (type)
			{
				case FormattingTokenType.StartOrBodyToken:
					foreach (Entry entry in _Entries)
						if (entry.Type == FormattingTokenType.OpenBrace)
							return entry;
					return _Entries[0];
				case FormattingTokenType.AttributeParens:
				case FormattingTokenType.End:
					return _Entries[_Entries.Count - 1];
			}
			return null;
		}

		/// <summary>The token of the position: AfterStart the opening brace (or the first token), BeforeEnd the last token.</summary>
		Entry FindByPosition(TokenPosition position)
		{
			if (_Entries.Count == 0)
				return null;
			if (position == TokenPosition.BeforeEnd)
				return _Entries[_Entries.Count - 1];
			if (position == TokenPosition.AfterStart)
				return FindStandIn(FormattingTokenType.StartOrBodyToken, 0);
			return null;
		}

		/// <summary>The formatting at the position, or null where the element has no such token.</summary>
		public FormattingElements GetFormattingElements(TokenPosition position)
		{
			Entry entry = FindByPosition(position);
			return entry == null ? null : entry.Formatting;
		}

		/// <summary>
		/// Takes the formatting at the position out, as CutTokens by type does (the part up to the first line
		/// break stays with the code before, the comments and directives among it returned as elements), and
		/// returns the part that goes with the code after. The directive to leave and what stands before it stay.
		/// </summary>
		public FormattingElements CutTokens(TokenPosition position, PreprocessorDirective leave, LanguageElement cut, List<FullDirective> emptyFulls, Dictionary<PreprocessorDirective, LanguageElement> regionsToDelete, out LanguageElementCollection elementsBefore, out LanguageElementCollection elementsAfter)
		{
			elementsBefore = new LanguageElementCollection();
			elementsAfter = new LanguageElementCollection();
			FormattingElements result = new FormattingElements();
			Entry entry = FindByPosition(position);
			if (entry == null)
				return result;
			FormattingElements formatting = entry.Formatting;
			int start = 0;
			if (leave != null)
			{
				int left = formatting.IndexOf(leave);
				if (left >= 0)
					start = left + 1;
			}
			bool lineEnded = start > 0;
			List<IFormattingElement> kept = new List<IFormattingElement>();
			int index = start;
			for (; index < formatting.Count; index++)
			{
				IFormattingElement item = formatting[index];
				if (cut != null && item == cut)
					break;
				LanguageElement element = item as LanguageElement;
				if (element != null)
					(lineEnded ? elementsAfter : elementsBefore).Add(element);
				else if (lineEnded)
					result.Add(item);
				else
					kept.Add(item);
				FormattingElement plain = item as FormattingElement;
				if (plain != null && plain.IsEol())
					lineEnded = true;
			}
			formatting.RemoveRange(start, index - start);
			formatting.InsertRange(start, kept);
			return result;
		}

		/// <summary>Puts formatting back at the position, after what stands there.</summary>
		public void PasteTokens(TokenPosition position, FormattingElements formatting)
		{
			Entry entry = FindByPosition(position);
			if (entry == null || formatting == null)
				return;
			entry.Formatting.AddRange(formatting);
		}

		/// <summary>
		/// Adds a comment or a region directive at the position on a line of its own: a line break before it where
		/// the formatting doesn't end one, the element, and a line break after it.
		/// </summary>
		public void AddCommentOrRegion(TokenPosition position, int levelsDeep, LanguageElement element)
		{
			Entry entry = FindByPosition(position);
			if (entry == null)
			{
				Add(position == TokenPosition.AfterStart ? FormattingTokenType.StartOrBodyToken : FormattingTokenType.End, null);
				entry = _Entries[_Entries.Count - 1];
			}
			FormattingElements formatting = entry.Formatting;
			if (!EndsWithEol(formatting))
				formatting.Add(new FormattingElement(FormattingElementType.EOL));
			formatting.Add(element);
			formatting.Add(new FormattingElement(FormattingElementType.EOL));
		}

		static bool EndsWithEol(FormattingElements formatting)
		{
			for (int i = formatting.Count - 1; i >= 0; i--)
			{
				FormattingElement plain = formatting[i] as FormattingElement;
				if (plain == null)
					return false;
				if (plain.IsEol())
					return true;
			}
			return false;
		}

		/// <summary>Drops the empty lines after the index-th token of the type (see FormattingElements.DeleteEmptyLines).</summary>
		public void DeleteEmptyLines(FormattingTokenType type, int index)
		{
			FormattingElements formatting = Get(type, index);
			if (formatting != null)
				formatting.DeleteEmptyLines(false);
		}

		/// <summary>Adds line breaks after the element's last token until count empty lines follow it.</summary>
		public void AddEmptyLinesToEnd(int count)
		{
			Entry entry = FindByPosition(TokenPosition.BeforeEnd);
			if (entry == null || count <= 0)
				return;
			int lines = 0;
			foreach (IFormattingElement item in entry.Formatting)
			{
				FormattingElement plain = item as FormattingElement;
				if (plain != null && plain.IsEol())
					lines += plain.CountConsecutive;
			}
			for (int i = lines; i < count + 1; i++)
				entry.Formatting.Add(new FormattingElement(FormattingElementType.EOL));
		}

		/// <summary>Ends the element's last formatting with a line break; true where one was added.</summary>
		public bool AddEOLToEnd()
		{
			Entry entry = FindByPosition(TokenPosition.BeforeEnd);
			if (entry == null || EndsWithEol(entry.Formatting))
				return false;
			entry.Formatting.Add(new FormattingElement(FormattingElementType.EOL));
			return true;
		}

		/// <summary>Drops the last line break of the element's last formatting (the one AddEOLToEnd added).</summary>
		public void DeleteLastEOL()
		{
			Entry entry = FindByPosition(TokenPosition.BeforeEnd);
			if (entry == null)
				return;
			for (int i = entry.Formatting.Count - 1; i >= 0; i--)
			{
				FormattingElement plain = entry.Formatting[i] as FormattingElement;
				if (plain != null && plain.IsEol())
				{
					entry.Formatting.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary>
		/// The last directive at the file's start (before its first code element) that must stay there: a #define
		/// or #undef, which only the file's head may hold. The conditional blocks among them that hold no code
		/// are added to emptyFulls.
		/// </summary>
		public PreprocessorDirective GetLeaveFromSourceFile(SourceFile file, List<FullDirective> emptyFulls)
		{
			if (file == null)
				return null;
			LanguageElement firstCode = null;
			foreach (object node in file.Nodes)
				if (!(node is SupportElement))
				{
					firstCode = (LanguageElement)node;
					break;
				}
			PreprocessorDirective result = null;
			foreach (LanguageElement directive in file.CompilerDirectives)
			{
				if (firstCode != null && directive.StartLine >= firstCode.StartLine)
					break;
				if (directive is DefineDirective || directive is UndefDirective)
					result = (PreprocessorDirective)directive;
			}
			if (emptyFulls != null)
				for (FullDirective full = file.FullDirectiveRootNode.GoToNextFull(); full != null; full = full.GoToNextFull())
					if (full.FullType == FullDirective.FullDirectiveType.FullIfDirective && (firstCode == null || full.EndLine < firstCode.StartLine))
						emptyFulls.Add(full);
			return result;
		}

		/// <summary>Removes the directives the rule recreates: each from the formatting that holds it and from its parent's nodes.</summary>
		public static void DeleteRegions(Dictionary<PreprocessorDirective, LanguageElement> regions)
		{
			if (regions == null)
				return;
			foreach (PreprocessorDirective directive in regions.Keys)
			{
				LanguageElement holder = regions[directive];
				if (holder != null)
					foreach (Entry entry in holder.Tokens._Entries)
						entry.Formatting.DeleteDirective(directive);
				if (directive.Parent != null)
					directive.RemoveFromParent();
			}
		}
	}
}
