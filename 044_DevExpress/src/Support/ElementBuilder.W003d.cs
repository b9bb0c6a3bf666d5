using System.Collections;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>The builder's members the feature advisor's declare providers call (CodeHelper: declare type, delegate, struct, destructor, property).</summary>
	public partial class ElementBuilder {
		/// <summary>A delegate type of the name returning nothing, with the parameters given (Param elements; the caller may set its return type).</summary>
		public virtual DelegateDefinition BuildDelegateDefinition(string name, ICollection parameters) {
			DelegateDefinition result = new DelegateDefinition(name);
			if (parameters != null)
				foreach (object parameter in parameters)
					if (parameter is Param)
						result.AddParameter((Param)parameter);
			return result;
		}
		public DelegateDefinition AddDelegateDefinition(LanguageElement parent, string name, ICollection parameters) {
			return (DelegateDefinition)AddNode(parent, BuildDelegateDefinition(name, parameters));
		}
		public virtual Struct BuildStruct(string name) {
			return new Struct(name);
		}
		public Struct AddStruct(LanguageElement parent, string name) {
			return (Struct)AddNode(parent, BuildStruct(name));
		}
		/// <summary>The destructor of the type named (~Name() in C#): a method of the type's name whose kind is Destructor.</summary>
		public virtual Method BuildDestructor(string typeName) {
			Method result = new Method(typeName);
			result.MethodType = MethodTypeEnum.Destructor;
			return result;
		}
		/// <summary>A constructor of the type named (its body empty).</summary>
		public virtual Method BuildConstructor(string typeName) {
			Method result = new Method(typeName);
			result.IsConstructor = true;
			return result;
		}
		/// <summary>base (MyBase), the base class's part of this instance.</summary>
		public virtual BaseReferenceExpression BuildBaseReferenceExpression() {
			return new BaseReferenceExpression();
		}
		/// <summary>this (Me), the instance itself.</summary>
		public virtual ThisReferenceExpression BuildThisReferenceExpression() {
			return new ThisReferenceExpression();
		}
		/// <summary>unchecked { }: a block whose arithmetic wraps around on overflow; the caller adds its statements.</summary>
		public virtual Unchecked BuildUnchecked() {
			return new Unchecked();
		}
		/// <summary>return, with no value.</summary>
		public Return BuildReturn() {
			return new Return();
		}
		/// <summary>throw expression.</summary>
		public virtual Throw BuildThrow(Expression expression) {
			return new Throw(expression);
		}
		/// <summary>new type(arguments).</summary>
		public virtual ObjectCreationExpression BuildObjectCreationExpression(string typeName, ExpressionCollection arguments) {
			return new ObjectCreationExpression(new TypeReferenceExpression(typeName), arguments ?? new ExpressionCollection());
		}
		/// <summary>left Is right (Visual Basic's reference identity); each side an expression, or code.</summary>
		public virtual Is BuildIs(object left, object right) {
			return new Is(GetExpressionOrSnippet(left), GetExpressionOrSnippet(right));
		}
		/// <summary>left IsNot right (Visual Basic); each side an expression, or code.</summary>
		public virtual IsNot BuildIsNot(object left, object right) {
			return new IsNot(GetExpressionOrSnippet(left), GetExpressionOrSnippet(right));
		}
		/// <summary>(expression).</summary>
		public virtual ParenthesizedExpression BuildParenthesizedExpression(Expression expression) {
			return new ParenthesizedExpression(expression);
		}
		/// <summary>left op right, op a logical or bitwise operator (&amp;&amp;, ||, &amp;, |, ^).</summary>
		public virtual LogicalOperation BuildLogicalOperation(Expression left, LogicalOperator logicalOperator, Expression right) {
			return new LogicalOperation(left, logicalOperator, right);
		}
		/// <summary>!expression (Not expression).</summary>
		public virtual LogicalInversion BuildLogicalInversion(Expression expression) {
			return new LogicalInversion(expression);
		}
		/// <summary>(type)expression.</summary>
		public virtual TypeCastExpression BuildTypeCast(TypeReferenceExpression type, Expression expression) {
			return new TypeCastExpression(type, expression);
		}
		/// <summary>expression as type: the expression as the type, or null where it is not one.</summary>
		public virtual ConditionalTypeCast BuildConditionalTypeCast(Expression expression, TypeReferenceExpression type) {
			return new ConditionalTypeCast(expression, type);
		}
		/// <summary>expression is type.</summary>
		public virtual TypeCheck BuildTypeCheck(Expression expression, TypeReferenceExpression type) {
			return new TypeCheck(expression, type);
		}
		/// <summary>A property of the type and name with no accessors yet: the caller adds them.</summary>
		public Property BuildProperty(string type, string name) {
			return BuildProperty(type, name, null, null);
		}
	}
}
