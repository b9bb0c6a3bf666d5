using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The tokens of an element, each with the formatting that follows it in the code: spaces, line breaks, and
	/// the comments and directives that stand there (the same elements the tree holds as nodes). The parser
	/// records them; the rules that move or drop code cut, paste and remove that formatting.
	/// </summary>
	public partial class LanguageElementTokens
	{
		/// <summary>One token: its type and the formatting after it.</summary>
		class Entry
		{
			public FormattingTokenType Type;
			public FormattingElements Formatting;
		}

		readonly List<Entry> _Entries = new List<Entry>();

		public LanguageElementTokens()
		{
		}
		public LanguageElementTokens(FormattingTokenType type, FormattingElements elements)
		{
			AddElements(type, elements);
		}

		/// <summary>Adds a token of the type, in the order of the code, with the formatting after it.</summary>
		public void Add(FormattingTokenType type, FormattingElements formatting)
		{
			Entry entry = new Entry();
			entry.Type = type;
			entry.Formatting = formatting ?? new FormattingElements();
			_Entries.Add(entry);
		}

		Entry Find(FormattingTokenType type, int index)
		{
			foreach (Entry entry in _Entries)
				if (entry.Type == type && index-- == 0)
					return entry;
			return FindStandIn(type, index);
		}

		/// <summary>The formatting after the index-th token of the type, or null where there is no such token.</summary>
		public FormattingElements Get(FormattingTokenType type, int index)
		{
			Entry entry = Find(type, index);
			return entry == null ? null : entry.Formatting;
		}

		public bool HasElement(FormattingTokenType type)
		{
			return Find(type, 0) != null;
		}

		/// <summary>Appends the formatting after the first token of the type, adding the token where there is none.</summary>
		public void AddElements(FormattingTokenType type, IEnumerable<IFormattingElement> elements)
		{
			Entry entry = Find(type, 0);
			if (entry == null)
			{
				Add(type, null);
				entry = _Entries[_Entries.Count - 1];
			}
			if (elements != null)
				entry.Formatting.AddRange(elements);
		}

		/// <summary>Drops the formatting items of the type (Comment, RegionDirective...) after every token.</summary>
		public void RemoveAll(Type type)
		{
			foreach (Entry entry in _Entries)
				entry.Formatting.RemoveAll(item => type.IsInstanceOfType(item));
		}

		/// <summary>
		/// Takes the formatting after the index-th token of the type out: what stands up to the first line break
		/// (a trailing comment) goes with the code before the token (before), the rest with the code after it
		/// (after); the comments and directives among each part are returned as elements. Cutting stops at
		/// cut, where that element stands among the formatting; it stays.
		/// </summary>
		public void CutTokens(FormattingTokenType type, int index, PreprocessorDirective directive, LanguageElement cut, List<FullDirective> fullDirectives, Dictionary<PreprocessorDirective, LanguageElement> directiveTargets, out FormattingElements before, out FormattingElements after, out LanguageElementCollection elementsBefore, out LanguageElementCollection elementsAfter)
		{
			before = new FormattingElements();
			after = new FormattingElements();
			elementsBefore = new LanguageElementCollection();
			elementsAfter = new LanguageElementCollection();
			Entry entry = Find(type, index);
			if (entry == null)
				return;
			FormattingElements formatting = entry.Formatting;
			int taken = 0;
			bool lineEnded = false;
			for (; taken < formatting.Count; taken++)
			{
				IFormattingElement item = formatting[taken];
				if (cut != null && item == cut)
					break;
				LanguageElement element = item as LanguageElement;
				if (element != null)
					(lineEnded ? elementsAfter : elementsBefore).Add(element);
				else
					(lineEnded ? after : before).Add(item);
				FormattingElement plain = item as FormattingElement;
				if (plain != null && plain.IsEol())
					lineEnded = true;
			}
			formatting.RemoveRange(0, taken);
		}

		/// <summary>Puts cut formatting back after the index-th token of the type, after what was pasted there before.</summary>
		public void PasteTokens(FormattingTokenType type, int index, FormattingElements formatting)
		{
			Entry entry = Find(type, index);
			if (entry == null || formatting == null)
				return;
			entry.Formatting.AddRange(formatting);
		}

		public LanguageElementTokens Clone(ElementCloneOptions options)
		{
			LanguageElementTokens result = new LanguageElementTokens();
			foreach (Entry entry in _Entries)
				result.Add(entry.Type, new FormattingElements(entry.Formatting));
			return result;
		}
	}
}
