using System.Collections;

namespace DevExpress.CodeRush.StructuralParser {
	// The builder's members the debugger visualizer's test generator (004) calls.
	public partial class ElementBuilder {
		public virtual Namespace BuildNamespace(string name) {
			return new Namespace(name);
		}
		public virtual LambdaExpression BuildLambdaExpression() {
			return new LambdaExpression();
		}
		public virtual TypeOfExpression BuildTypeOfExpression(TypeReferenceExpression type) {
			return new TypeOfExpression(type);
		}
		/// <summary>target.name, as a reference to the method named (no target: the method itself).</summary>
		public virtual MethodReferenceExpression BuildMethodReference(Expression target, string name) {
			return target == null ? new MethodReferenceExpression(name) : new MethodReferenceExpression(target, name);
		}
		public virtual MethodCallExpression BuildMethodCallExpression(MethodReferenceExpression method, ICollection arguments) {
			return new MethodCallExpression(method, arguments ?? new ExpressionCollection());
		}
		public virtual RelationalOperation BuildRelationalOperation(Expression leftSide, RelationalOperator relationalOperator, Expression rightSide) {
			return new RelationalOperation(leftSide, relationalOperator, rightSide);
		}
		/// <summary>target.name(arguments); as a statement of the parent.</summary>
		public MethodCall AddMethodCall(LanguageElement parent, string name, ICollection arguments, Expression target) {
			MethodCall call = new MethodCall(BuildMethodReference(target, name));
			if (arguments != null)
				foreach (Expression argument in arguments)
					call.AddArgument(argument);
			return (MethodCall)AddNode(parent, call);
		}
		/// <summary>A comment of the given text bound to the element.</summary>
		public Comment AddComment(LanguageElement element, string text, CommentType commentType) {
			Comment comment = BuildComment(text, commentType);
			CodeElement target = element as CodeElement;
			if (target != null)
				target.AddCommentNode(comment);
			else
				AddNode(element, comment);
			return comment;
		}
		/// <summary>The element's documentation comment, of the text given (the comment as written).</summary>
		public XmlDocComment AddXmlDocComment(LanguageElement element, string text) {
			XmlDocComment comment = new XmlDocComment();
			comment.Name = text ?? string.Empty;
			comment.SetCommentType(CommentType.SingleLine);
			CodeElement target = element as CodeElement;
			if (target != null)
				target.SetDocComment(comment);
			return comment;
		}
		public AttributeSection AddAttributeSection(LanguageElement element) {
			AttributeSection section = new AttributeSection();
			CodeElement target = element as CodeElement;
			if (target != null)
				target.AddAttributeSection(section);
			return section;
		}
		public Attribute AddAttribute(AttributeSection section, string name) {
			Attribute attribute = new Attribute(name);
			if (section != null)
				section.AddAttribute(attribute);
			return attribute;
		}
	}
}
