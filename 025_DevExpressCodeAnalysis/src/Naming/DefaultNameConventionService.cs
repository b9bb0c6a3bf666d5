using System.Linq;
using Microsoft.CodeAnalysis;
using CSharpFacts = Microsoft.CodeAnalysis.CSharp.SyntaxFacts;
using VisualBasicFacts = Microsoft.CodeAnalysis.VisualBasic.SyntaxFacts;

namespace DevExpress.CodeAnalysis.Naming {
	/// <summary>
	/// The engine's conventions where the user set none: parameters in camel case (the first letter lowered), a name
	/// that is a keyword of the language escaped (@name in C#, [name] in Visual Basic).
	/// </summary>
	public class DefaultNameConventionService : INameConventionService {
		public static readonly DefaultNameConventionService Instance = new DefaultNameConventionService();

		public string SuggestName(NamingConventionType type, string name, string language) {
			if(string.IsNullOrEmpty(name))
				return name;
			string result = name;
			if(type == NamingConventionType.Parameters && char.IsUpper(name[0]) && !name.Skip(1).Take(1).Any(char.IsUpper))
				result = char.ToLowerInvariant(name[0]) + name.Substring(1);
			if(language == LanguageNames.CSharp && CSharpFacts.GetKeywordKind(result) != Microsoft.CodeAnalysis.CSharp.SyntaxKind.None)
				return "@" + result;
			if(language == LanguageNames.VisualBasic && VisualBasicFacts.GetKeywordKind(result) != Microsoft.CodeAnalysis.VisualBasic.SyntaxKind.None)
				return "[" + result + "]";
			return result;
		}
	}
}
