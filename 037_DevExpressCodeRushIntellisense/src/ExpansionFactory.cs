using System.ComponentModel.Composition;
using System.Linq;
using System.Text;

namespace DevExpress.CodeRush.Intellisense {
	/// <summary>
	/// The template text a method picked in the IntelliRush list expands to (the engine's template syntax): the method's
	/// name and parentheses with, where text fields are used, its required parameters (up to the first optional one) as
	/// fields named after them; the character that committed it after the call where it goes in (not a '(', already
	/// written); the caret inside the parentheses when no field is written.
	/// </summary>
	[Export(typeof(IExpansionFactory))]
	public class ExpansionFactory : IExpansionFactory {
		public IExpansionTextProvider CreateExpansionTextProvider(bool useTextFields, string commitedCharacter, bool insertCommitedCharacter, bool insertEmptyParens) {
			return new ExpansionTextProvider(useTextFields && !insertEmptyParens, insertCommitedCharacter && commitedCharacter != "(" ? commitedCharacter : null);
		}

		sealed class ExpansionTextProvider : IExpansionTextProvider {
			readonly bool useTextFields;
			readonly string appended;
			public ExpansionTextProvider(bool useTextFields, string appended) {
				this.useTextFields = useTextFields;
				this.appended = appended;
			}
			public string GetExpansionText(IMethod methodElement) {
				if (methodElement == null)
					return null;
				var text = new StringBuilder(methodElement.Name).Append('(');
				string[] fields = useTextFields ? methodElement.Parameters.TakeWhile(p => !p.IsOptional).Select(p => "«Field(" + p.Name + ")»").ToArray() : new string[0];
				text.Append(fields.Length == 0 ? "«Caret»" : string.Join(", ", fields));
				return text.Append(')').Append(appended).ToString();
			}
		}
	}
}
