using System.Text;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Statements and declarations of the builder: each Build* makes an element, each Add* makes
	/// it and adds it to the parent (or, without one, to the top-level elements), and GenerateCode
	/// writes the top-level elements in the active language (or the one named).
	/// </summary>
	public partial class ElementBuilder {
		/// <summary>The condition given as an expression, as code (a snippet expression), or as a value (1, true: its literal).</summary>
		protected Expression GetExpressionOrSnippet(object condition) {
			Expression expression = condition as Expression;
			if (expression != null)
				return expression;
			string code = condition as string;
			if (code == null && condition != null)
				return BuildPrimitiveFromObject(condition);
			return string.IsNullOrEmpty(code) ? null : BuildSnippetExpression(code);
		}

		public virtual If BuildIf(Expression condition) {
			return new If(condition);
		}
		public virtual Else BuildElse() {
			return new Else();
		}
		public If AddIf(LanguageElement parent, object condition) {
			return (If)AddNode(parent, BuildIf(GetExpressionOrSnippet(condition)));
		}
		public Else AddElse(LanguageElement parent) {
			return (Else)AddNode(parent, BuildElse());
		}
		public LanguageElement AddStatement(LanguageElement parent, LanguageElement statement) {
			return AddNode(parent, statement);
		}

		/// <summary>A field or local of the type and name.</summary>
		public virtual Variable BuildVariable(string type, string name) {
			return new Variable(type, name);
		}
		/// <summary>A field or local of the type and name, set to the expression (an expression, or code).</summary>
		public virtual InitializedVariable BuildInitializedVariable(string type, string name, object expression) {
			return new InitializedVariable(type, name, GetExpressionOrSnippet(expression));
		}
		public Variable AddVariable(LanguageElement parent, string type, string name) {
			return (Variable)AddNode(parent, BuildVariable(type, name));
		}
		public InitializedVariable AddInitializedVariable(LanguageElement parent, string type, string name, object expression) {
			return (InitializedVariable)AddNode(parent, BuildInitializedVariable(type, name, expression));
		}
		public ElementReferenceExpression AddMemberAccessReference(LanguageElement parent, object source, string name, MemberAccesOperatorType operatorType) {
			return (ElementReferenceExpression)AddNode(parent, BuildMemberAccessReference(source, name, operatorType));
		}

		/// <summary>The language the builder's code is generated in; the active one when null.</summary>
		public string LanguageID { get; set; }
		/// <summary>The code of the top-level elements, one after another, in the builder's language.</summary>
		public string GenerateCode() {
			return GenerateCode(LanguageID);
		}
		/// <summary>The code generator the builder's code is written by, where it is given one.</summary>
		public CodeGen CodeGenerator { get; set; }
		/// <summary>
		/// The code of the top-level elements in the language named, to be inserted after indent
		/// spaces: every line but the first starts with as many spaces.
		/// </summary>
		public string GenerateCode(string languageID, int indent) {
			string code = GenerateCode(languageID);
			if (indent <= 0 || string.IsNullOrEmpty(code))
				return code;
			string[] lines = code.Split('\n');
			string prefix = new string(' ', indent);
			for (int i = 1; i < lines.Length; i++)
				if (lines[i].Trim('\r').Length > 0)
					lines[i] = prefix + lines[i];
			return string.Join("\n", lines);
		}
		/// <summary>The code of the top-level elements in the language named (the active one for null).</summary>
		public string GenerateCode(string languageID) {
			bool ownGenerator = CodeGenerator != null && string.IsNullOrEmpty(languageID);
			ILanguageService language = ParserServices.LanguageService;
			if (!ownGenerator && language == null)
				return string.Empty;
			StringBuilder result = new StringBuilder();
			foreach (LanguageElement element in _TopLevelElements)
			{
				// each top-level element on lines of its own (a field before a property, a page's directive before its markup)
				if (result.Length > 0 && result[result.Length - 1] != '\n')
					result.Append("\r\n");
				result.Append(ownGenerator ? CodeGenerator.GenerateCode(element) : string.IsNullOrEmpty(languageID) ? language.GenerateElement(element) : language.GenerateElement(element, languageID));
			}
			return result.ToString();
		}
	}
}
