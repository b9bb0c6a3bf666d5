using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>Names for new members (a language feature: C# and Visual Basic register one).</summary>
	public class NameHelper {
		/// <summary>
		/// A field name for a value of the type that the expression (an event) stands for: the expression's last name,
		/// camel-cased after an underscore ("button.Click" gives "_click"), with a number added while a symbol seen at
		/// the expression already has it.
		/// </summary>
		public string BuildUniqueFieldNameFromExpression(SemanticModel semanticModel, SyntaxNode expression, ITypeSymbol type) {
			string text = expression?.ToString().Trim() ?? string.Empty;
			string last = new string(text.Substring(text.LastIndexOf('.') + 1).Where(c => char.IsLetterOrDigit(c) || c == '_').ToArray());
			if(last.Length == 0)
				last = type?.Name ?? "field";
			string baseName = "_" + char.ToLowerInvariant(last[0]) + last.Substring(1);
			var taken = semanticModel.LookupSymbols(expression.SpanStart).Select(s => s.Name).ToList();
			bool ignoreCase = semanticModel.Language == LanguageNames.VisualBasic;
			string name = baseName;
			for(int i = 1; taken.Any(t => string.Compare(t, name, ignoreCase) == 0); i++)
				name = baseName + i;
			return name;
		}
	}
}
