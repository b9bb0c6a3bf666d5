using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using CS = Microsoft.CodeAnalysis.CSharp;
using VB = Microsoft.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.Suggester {
	/// <summary>
	/// The suggester's options for a declaration in C# or Visual Basic: locals, parameters and fields in camel
	/// case, constants and properties in Pascal case; the names in Reserved (those already used at the caret)
	/// and the language's keywords are never suggested (Visual Basic compares them ignoring case). Built for
	/// no other language (null).
	/// </summary>
	public class NameSuggesterOptionsBuilder {
		readonly string language;

		public NameSuggesterOptionsBuilder(string language) {
			this.language = language;
			Reserved = new HashSet<string>(language == LanguageNames.VisualBasic ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
		}

		public ISet<string> Reserved { get; }

		static IEnumerable<string> GetKeywords(string language) {
			if (language == LanguageNames.CSharp)
				return CS.SyntaxFacts.GetKeywordKinds().Select(CS.SyntaxFacts.GetText);
			return VB.SyntaxFacts.GetKeywordKinds().Select(VB.SyntaxFacts.GetText);
		}

		public NameSuggesterOptions Build(DeclarationType declarationType, string prefix) {
			if (language != LanguageNames.CSharp && language != LanguageNames.VisualBasic)
				return null;
			var reserved = new HashSet<string>(Reserved, ((HashSet<string>)Reserved).Comparer);
			reserved.UnionWith(GetKeywords(language));
			bool pascal = declarationType == DeclarationType.Constant || declarationType == DeclarationType.LocalConstant || declarationType == DeclarationType.Property;
			return new NameSuggesterOptions {
				Case = pascal ? CaseKind.Pascal : CaseKind.Camel,
				AllowUnderscores = !String.IsNullOrEmpty(prefix) && prefix.StartsWith("_"),
				Reserved = reserved,
				SkipReserved = true
			};
		}
	}
}
