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
		/// qualifier.member, as a reference to the member of the qualifier, with the operator the
		/// language builds for the given type.
		/// </summary>
		public Expression BuildMemberAccessReference(string qualifier, string member, MemberAccesOperatorType operatorType) {
			return BuildMemberAccessReference((object)qualifier, member, operatorType);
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
		/// The creation of a managed object of the type with the given argument expressions.
		/// </summary>
		public virtual ObjectCreationExpression BuildManagedObjectCreationExpression(string typeName, ExpressionCollection arguments) {
			TypeReferenceExpression type = new TypeReferenceExpression(typeName);
			type.IsManaged = true;
			return new ObjectCreationExpression(type, arguments ?? new ExpressionCollection());
		}
		/// <summary>
		/// Each text as a snippet expression, written as it is (no text gives no expressions).
		/// </summary>
		protected ExpressionCollection GetSnippetExpressions(string[] texts) {
			ExpressionCollection result = new ExpressionCollection();
			if (texts != null)
				foreach (string text in texts)
					result.Add(BuildSnippetExpression(text));
			return result;
		}
		public virtual Interface BuildInterface(string interfaceName) {
			return new Interface(interfaceName);
		}
		/// <summary>An interface class (C++/CLI); a language without them builds a plain interface.</summary>
		public virtual Interface BuildInterfaceClass(string interfaceName) {
			return BuildInterface(interfaceName);
		}
		/// <summary>An interface struct (C++/CLI); a language without them builds a plain interface.</summary>
		public virtual Interface BuildInterfaceStruct(string interfaceName) {
			return BuildInterface(interfaceName);
		}
		/// <summary>A call of the base class's constructor with the arguments (: base(...)).</summary>
		public virtual ConstructorInitializer BuildBaseConstructorInitializer(ExpressionCollection arguments) {
			return BuildConstructorInitializer("base", arguments);
		}
		/// <summary>A call of another constructor of this class with the arguments (: this(...)).</summary>
		public virtual ConstructorInitializer BuildThisConstructorInitializer(ExpressionCollection arguments) {
			return BuildConstructorInitializer("this", arguments);
		}
		/// <summary>
		/// A reference to the member name of the source (an expression, or a name); without a
		/// source, a plain reference to the name. The operator is the language's to choose.
		/// </summary>
		public virtual ElementReferenceExpression BuildMemberAccessReference(object source, string name, MemberAccesOperatorType operatorType) {
			if (GetExpression(source) == null)
				return new ElementReferenceExpression(name);
			return BuildQualifiedElementReference(source, name);
		}
		/// <summary>source.name, with the source as qualifier.</summary>
		public QualifiedElementReference BuildQualifiedElementReference(object source, string name) {
			return new QualifiedElementReference(GetExpression(source), name, SourceRange.Empty);
		}
		/// <summary>The source as an expression: an expression itself, a name as a reference to it, else null.</summary>
		protected Expression GetExpression(object source) {
			Expression expression = source as Expression;
			if (expression != null)
				return expression;
			string name = source as string;
			return string.IsNullOrEmpty(name) ? null : new ElementReferenceExpression(name);
		}
		/// <summary>The source as a type reference: a type reference itself, a name as a reference to that type, else null.</summary>
		protected TypeReferenceExpression GetTypeReferenceExpression(object source) {
			TypeReferenceExpression type = source as TypeReferenceExpression;
			if (type != null)
				return type;
			string name = source as string;
			return string.IsNullOrEmpty(name) ? null : new TypeReferenceExpression(name);
		}
		/// <summary>
		/// Adds the node to the parent, or, without a parent, to the builder's top-level elements.
		/// Returns the node.
		/// </summary>
		public LanguageElement AddNode(LanguageElement parent, LanguageElement node) {
			if (node == null)
				return null;
			if (parent != null)
				parent.AddNode(node);
			else
				_TopLevelElements.Add(node);
			return node;
		}
		/// <summary>Adds each of the nodes to the parent's detail nodes.</summary>
		public void AddDetailNodes(LanguageElement parent, ICollection nodes) {
			if (parent == null || nodes == null)
				return;
			foreach (LanguageElement node in nodes)
				parent.AddDetailNode(node);
		}
		readonly LanguageElementCollection _TopLevelElements = new LanguageElementCollection();
		/// <summary>The elements built without a parent, in the order they were added.</summary>
		public LanguageElementCollection TopLevelElements { get { return _TopLevelElements; } }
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
		/// <summary>A builder whose code is generated by the code generator of the language.</summary>
		public static ElementBuilder CreateElementBuilder(ParserLanguageID languageID) {
			bool markup = languageID == ParserLanguageID.Html || languageID == ParserLanguageID.InternalHTML || languageID == ParserLanguageID.Xml
				|| languageID == ParserLanguageID.Xaml || languageID == ParserLanguageID.Css;
			ElementBuilder result = markup ? new AspElementBuilder() : new ElementBuilder();
			LanguageUtils language = LanguageUtils.Create(languageID);
			if (language != null)
				result.CodeGenerator = language.CreateCodeGen();
			return result;
		}
		/// <summary>A builder whose code is generated in the language named.</summary>
		public static ElementBuilder CreateElementBuilder(string languageID) {
			ElementBuilder result = new ElementBuilder();
			result.LanguageID = languageID;
			return result;
		}
	}
}
