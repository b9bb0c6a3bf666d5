using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting
{
	/// <summary>
	/// One token of generated code: its type (the language's token number, 0 where the language
	/// gives none), its text and the element that wrote it. The formatting held by a token comes
	/// after it. A token that stands for a nested element has no text: NestedTokens holds that
	/// element's tokens.
	/// </summary>
	public class FormattingToken
	{
		readonly FormattingElements _NewFormattingElements = new FormattingElements();
		CodeGenTokens _NestedTokens;

		public FormattingToken(int type, string value, LanguageElement element, int indent)
		{
			Type = type;
			Value = value ?? string.Empty;
			Element = element;
			Indent = indent;
		}
		/// <summary>A token that holds the tokens of a nested element.</summary>
		public FormattingToken(CodeGenTokens nestedTokens, int indent)
			: this(0, string.Empty, nestedTokens.Element, indent)
		{
			NestedTokens = nestedTokens;
		}

		public int Type { get; private set; }
		public string Value { get; private set; }
		public LanguageElement Element { get; private set; }
		/// <summary>The indent level the token starts a line with.</summary>
		public int Indent { get; private set; }
		/// <summary>The list that holds this token.</summary>
		public CodeGenTokens Owner { get; internal set; }
		public FormattingElements NewFormattingElements { get { return _NewFormattingElements; } }
		public CodeGenTokens NestedTokens
		{
			get { return _NestedTokens; }
			private set
			{
				_NestedTokens = value;
				if (value != null)
					value.ParentToken = this;
			}
		}
		public int NestedTokensCount { get { return _NestedTokens == null ? 0 : _NestedTokens.Count; } }
		public bool IsNested { get { return _NestedTokens != null; } }

		public override string ToString()
		{
			return Value;
		}
	}

	/// <summary>
	/// The tokens one element's code generation wrote, in order; the tokens of its nested elements
	/// sit in nested lists. The formatter looks tokens up here and sets the formatting after them.
	/// </summary>
	public class CodeGenTokens : List<FormattingToken>
	{
		public CodeGenTokens(LanguageElement element)
		{
			Element = element;
		}

		/// <summary>The element whose generation wrote these tokens.</summary>
		public LanguageElement Element { get; private set; }
		/// <summary>The token of the enclosing list that holds this one, or null at the top.</summary>
		public FormattingToken ParentToken { get; internal set; }

		public new void Add(FormattingToken token)
		{
			token.Owner = this;
			base.Add(token);
		}

		/// <summary>
		/// The first token of the type: among this list's own tokens first, then in the nested
		/// lists, in order. Null when there is none.
		/// </summary>
		public FormattingToken FindToken(int type)
		{
			return Find(type, null, null);
		}
		/// <summary>The first token of the type with this text.</summary>
		public FormattingToken FindToken(int type, string value)
		{
			return Find(type, value ?? string.Empty, null);
		}
		/// <summary>The first token of the type that the element wrote itself.</summary>
		public FormattingToken FindToken(int type, LanguageElement element)
		{
			return Find(type, null, element);
		}
		/// <summary>The token in front of the first token of the type (its formatting comes before that token).</summary>
		public FormattingToken FindLeadingToken(int type, string value)
		{
			return GetPreviousToken(FindToken(type, value));
		}
		public FormattingToken FindLeadingToken(int type, LanguageElement element)
		{
			return GetPreviousToken(FindToken(type, element));
		}

		/// <summary>The token in front of the element's first token of the type.</summary>
		public FormattingToken GetPreviousToken(int type, LanguageElement element)
		{
			return FindLeadingToken(type, element);
		}

		FormattingToken Find(int type, string value, LanguageElement element)
		{
			foreach (FormattingToken token in this)
				if (!token.IsNested && Matches(token, type, value, element))
					return token;
			foreach (FormattingToken token in this)
				if (token.IsNested)
				{
					FormattingToken found = token.NestedTokens.Find(type, value, element);
					if (found != null)
						return found;
				}
			return null;
		}
		static bool Matches(FormattingToken token, int type, string value, LanguageElement element)
		{
			if (token.Type != type)
				return false;
			if (value != null && token.Value != value)
				return false;
			return element == null || token.Element == element;
		}

		/// <summary>
		/// The text token written just before the given one, looked up across nested and enclosing
		/// lists. Null for the first token of the output or a token that is not in a list.
		/// </summary>
		public FormattingToken GetPreviousToken(FormattingToken token)
		{
			if (token == null || token.Owner == null)
				return null;
			CodeGenTokens owner = token.Owner;
			int index = owner.IndexOf(token);
			while (owner != null)
			{
				for (int i = index - 1; i >= 0; i--)
				{
					FormattingToken last = LastTextToken(owner[i]);
					if (last != null)
						return last;
				}
				FormattingToken parent = owner.ParentToken;
				if (parent == null || parent.Owner == null)
					return null;
				owner = parent.Owner;
				index = owner.IndexOf(parent);
			}
			return null;
		}
		static FormattingToken LastTextToken(FormattingToken token)
		{
			if (!token.IsNested)
				return token;
			CodeGenTokens nested = token.NestedTokens;
			for (int i = nested.Count - 1; i >= 0; i--)
			{
				FormattingToken last = LastTextToken(nested[i]);
				if (last != null)
					return last;
			}
			return null;
		}

		public FormattingToken GetLastToken()
		{
			return Count == 0 ? null : this[Count - 1];
		}
		/// <summary>The first text token, looked up in the nested lists too.</summary>
		public FormattingToken GetFirstToken()
		{
			CodeGenTokens tokens;
			return GetFirstToken(out tokens);
		}
		/// <summary>The first text token; tokens is the list that holds it.</summary>
		public FormattingToken GetFirstToken(out CodeGenTokens tokens)
		{
			foreach (FormattingToken token in this)
			{
				if (!token.IsNested)
				{
					tokens = this;
					return token;
				}
				FormattingToken first = token.NestedTokens.GetFirstToken(out tokens);
				if (first != null)
					return first;
			}
			tokens = null;
			return null;
		}
	}
}
