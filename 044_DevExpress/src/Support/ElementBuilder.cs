using System.Collections;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Turns an expression into its logical opposite, in the way of one language.
	/// </summary>
	public interface IExpressionInverter {
		Expression Invert(Expression expression);
	}

	/// <summary>
	/// Builds new elements from names, for code that generates source.
	/// </summary>
	public partial class ElementBuilder {
		/// <summary>
		/// A reference to the type named; with an expression as source, the type is qualified by it (source.name).
		/// </summary>
		public TypeReferenceExpression BuildTypeReference(string name) {
			return BuildTypeReference(null, name);
		}
		public virtual TypeReferenceExpression BuildTypeReference(object source, string name) {
			Expression qualifier = source as Expression;
			if (qualifier == null)
				return new TypeReferenceExpression(name);
			return new TypeReferenceExpression(qualifier, name, SourceRange.Empty);
		}
		/// <summary>
		/// qualifier.member, as a reference to the member of the qualifier.
		/// </summary>
		public Expression BuildMemberAccessReference(string qualifier, string member, MemberAccesOperatorType operatorType) {
			return new QualifiedElementReference(new ElementReferenceExpression(qualifier), member, SourceRange.Empty);
		}
		/// <summary>
		/// The creation of a managed object of the type, with the arguments as references.
		/// </summary>
		public virtual ObjectCreationExpression BuildManagedObjectCreationExpression(string typeName, string[] arguments) {
			TypeReferenceExpression type = new TypeReferenceExpression(typeName);
			type.IsManaged = true;
			ArrayList args = new ArrayList();
			if (arguments != null)
				foreach (string argument in arguments)
					args.Add(new ElementReferenceExpression(argument));
			return new ObjectCreationExpression(type, args);
		}
		/// <summary>A literal written as the text gives it ("1", "\"a\"", "null").</summary>
		public virtual PrimitiveExpression BuildPrimitive(string value) {
			return new PrimitiveExpression(value);
		}
		/// <summary>An expression that stands for the code given, as it is written.</summary>
		public virtual SnippetExpression BuildSnippetExpression(string code) {
			return new SnippetExpression(code);
		}
		/// <summary>name op value (name = value, name += value, ...), an assignment to the element named.</summary>
		public virtual AssignmentExpression BuildAssignmentExpression(string name, Expression value, AssignmentOperatorType operatorType) {
			AssignmentExpression result = new AssignmentExpression(new ElementReferenceExpression(name), string.Empty, value);
			result.AssignmentOperatorType = operatorType;
			return result;
		}
		/// <summary>
		/// A generic modifier with one type parameter for each name, such as &lt;T, U&gt;.
		/// </summary>
		public GenericModifier BuildGenericModifier(string[] typeParameterNames) {
			TypeParameterCollection typeParameters = new TypeParameterCollection();
			if (typeParameterNames != null)
				foreach (string name in typeParameterNames)
					typeParameters.Add(new TypeParameter(name));
			return new GenericModifier(typeParameters);
		}
	}

	public static class ElementBuilderFactory {
		public static ElementBuilder CreateElementBuilder() {
			return new ElementBuilder();
		}
	}
}
