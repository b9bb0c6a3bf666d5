using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Foundation.Parameters;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.Foundation.Contexts {
	/// <summary>
	/// Evaluates context expressions over the exported context providers: a context is satisfied when the provider of
	/// its name (ignoring case) says so; a name no provider has is not satisfied. ! binds tighter than &amp;&amp;, which
	/// binds tighter than ||. An expression that can't be read is not satisfied (and logged).
	/// </summary>
	[Export(typeof(IContextProviderServices))]
	public class ContextProviderServices : IContextProviderServices {
		[ImportMany]
		public IEnumerable<DefaultContextProvider> Providers { get; set; }

		public bool EvaluateContextExpression(string expression) {
			if (string.IsNullOrWhiteSpace(expression))
				return false;
			try {
				var reader = new ExpressionReader(expression, IsSatisfied);
				bool result = reader.ReadOr();
				if (!reader.AtEnd)
					throw new FormatException("Unexpected text at " + reader.Position);
				return result;
			}
			catch (FormatException ex) {
				Log.SendError("Context expression \"{0}\" can't be read: {1}", expression, ex.Message);
				return false;
			}
		}

		bool IsSatisfied(string name) {
			DefaultContextProvider provider = Providers?.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
			return provider != null && provider.IsSatisfiedAsync(null, new ParameterCollection()).WaitForResult();
		}

		class ExpressionReader {
			readonly string text;
			readonly Func<string, bool> isSatisfied;
			int position;

			public ExpressionReader(string text, Func<string, bool> isSatisfied) {
				this.text = text;
				this.isSatisfied = isSatisfied;
			}

			public int Position => position;
			public bool AtEnd {
				get {
					SkipSpaces();
					return position >= text.Length;
				}
			}

			void SkipSpaces() {
				while (position < text.Length && char.IsWhiteSpace(text[position]))
					position++;
			}
			bool Take(string token) {
				SkipSpaces();
				if (string.CompareOrdinal(text, position, token, 0, token.Length) != 0)
					return false;
				position += token.Length;
				return true;
			}

			// Both sides are always read (and so evaluated), so that the whole expression is checked.
			public bool ReadOr() {
				bool result = ReadAnd();
				while (Take("||"))
					result = ReadAnd() | result;
				return result;
			}
			bool ReadAnd() {
				bool result = ReadUnary();
				while (Take("&&"))
					result = ReadUnary() & result;
				return result;
			}
			bool ReadUnary() {
				if (Take("!"))
					return !ReadUnary();
				if (Take("(")) {
					bool result = ReadOr();
					if (!Take(")"))
						throw new FormatException("')' expected at " + position);
					return result;
				}
				if (Take("[")) {
					int end = text.IndexOf(']', position);
					if (end < 0)
						throw new FormatException("']' expected after " + position);
					string name = text.Substring(position, end - position).Trim();
					position = end + 1;
					return isSatisfied(name);
				}
				int start = position;
				while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_' || text[position] == '.'))
					position++;
				if (position == start)
					throw new FormatException("A context name expected at " + position);
				return isSatisfied(text.Substring(start, position - start));
			}
		}
	}
}
