using System.Collections.Generic;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Suggester {
	/// <summary>
	/// How NameSuggester makes names: their case, which characters and lengths they may have, the names they
	/// must not be (Reserved: skipped, else escaped), the types named by none and the fixed names of others.
	/// </summary>
	public class NameSuggesterOptions {
		public CaseKind Case { get; set; } = CaseKind.Camel;
		public bool IgnorePrefixCase { get; set; }
		public bool AllowNumbers { get; set; }
		public bool AllowUnderscores { get; set; }
		public int MinLength { get; set; }
		public uint MinPartLength { get; set; }
		public uint MinAbbrLettersCount { get; set; }
		public ICollection<string> Reserved { get; set; }
		public bool SkipReserved { get; set; } = true;
		public string Escaper { get; set; }
		public ICollection<string> TypeNamesToSkip { get; set; }
		public IDictionary<string, IList<string>> DefaultNamesForTypes { get; set; }
	}
}
