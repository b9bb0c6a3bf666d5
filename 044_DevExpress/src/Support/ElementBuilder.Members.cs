using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ElementBuilder
	{
		// The builder's members the feature advisor's code providers call (reverse for loop, implement property).
		/// <summary>for (; condition; ): a loop with the condition (an expression, or code) alone; the caller adds its initializers and incrementors.</summary>
		public virtual For BuildFor(object condition) {
			For result = new For();
			result.Condition = GetExpressionOrSnippet(condition);
			return result;
		}
		/// <summary>Adds each of the nodes to the parent (or, without a parent, to the top-level elements).</summary>
		public void AddNodes(LanguageElement parent, ICollection nodes) {
			if (nodes == null)
				return;
			foreach (LanguageElement node in nodes)
				AddNode(parent, node);
		}
		/// <summary>Forgets the elements built without a parent, so the next GenerateCode writes only what is added after.</summary>
		public void ClearTopLevelElements() {
			TopLevelElements.Clear();
		}

		// The builder's members the feature advisor's declare providers call (CodeHelper: declare type, delegate, struct, destructor, property).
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

		/// <summary>Adds an empty get accessor to the property; its statements are added to it.</summary>
		public Get AddGetter(Property property) {
			return (Get)AddNode(property, BuildGetter());
		}
		/// <summary>A parameter passed by value (In), not added anywhere.</summary>
		public Param BuildInParam(string type, string name) {
			return BuildParameter(type, name, ArgumentDirection.In);
		}

		/// <summary>new type(arguments), each argument given as code.</summary>
		public virtual ObjectCreationExpression BuildObjectCreationExpression(string typeName, string[] arguments)
		{
			ExpressionCollection expressions = new ExpressionCollection();
			if (arguments != null)
				foreach (string argument in arguments)
					expressions.Add(GetExpressionOrSnippet(argument));
			return BuildObjectCreationExpression(typeName, expressions);
		}

		/// <summary>target op value (=, +=, ...) added to the parent: the target an expression, or the name of the element assigned to.</summary>
		public Assignment AddAssignment(LanguageElement parent, object target, object value, AssignmentOperatorType assignmentOperator)
		{
			Assignment assignment = BuildAssignment(target, value);
			assignment.AssignmentOperator = assignmentOperator;
			return (Assignment)AddNode(parent, assignment);
		}

		/// <summary>Gives the constructor a call of another constructor of its class with the arguments (: this(...)).</summary>
		public ConstructorInitializer AddThisConstructorInitializer(Method constructor, ExpressionCollection arguments)
		{
			ConstructorInitializer initializer = BuildThisConstructorInitializer(arguments);
			if (constructor != null)
				constructor.Initializer = initializer;
			return initializer;
		}

		// The element builder's members safe rename calls.
		/// <summary>A property without accessors, added to the parent; its accessors are added to it after.</summary>
		public Property AddProperty(LanguageElement parent, string type, string name)
		{
			return AddProperty(parent, type, name, null, null);
		}
		/// <summary>An attribute of the qualified name (System.Obsolete), added to the section.</summary>
		public Attribute AddAttribute(AttributeSection section, Expression qualifier, string name)
		{
			Attribute result = AddAttribute(section, name);
			if (qualifier != null)
				result.Qualifier = qualifier;
			return result;
		}
		/// <summary>An argument added to the attribute's arguments.</summary>
		public Expression AddArgument(Attribute attribute, Expression argument)
		{
			if (attribute != null && argument != null)
				attribute.AddArgument(argument);
			return argument;
		}
		/// <summary>A parameter passed by value added to an accessor's parameters (a setter's value); generic, so a call with a null parent stays the member's overload.</summary>
		public Param AddInParam<TAccessor>(TAccessor parent, string type, string name) where TAccessor : Accessor
		{
			Param result = BuildParameter(type, name, ArgumentDirection.In);
			if (parent != null)
				parent.AddParameter(result);
			return result;
		}

		/// <summary>qualifier.name(arguments); as a statement: the qualifier a name (a field's, as encapsulate member calls through it), or none.</summary>
		public virtual MethodCall BuildMethodCall(string name, ICollection arguments, string qualifier) {
			MethodCall call = new MethodCall(BuildMethodReference(string.IsNullOrEmpty(qualifier) ? null : new ElementReferenceExpression(qualifier), name));
			if (arguments != null)
				foreach (Expression argument in arguments)
					call.AddArgument(argument);
			return call;
		}
		/// <summary>A property's get accessor without statements; they are added as its nodes.</summary>
		public virtual Get BuildGetter() {
			return new Get();
		}
		/// <summary>A property's set accessor without statements; its value parameter and statements are added to it.</summary>
		public virtual Set BuildSetter() {
			return new Set();
		}
		/// <summary>left op right, a comparison: each side an expression, or code; any other value (0) a literal of it.</summary>
		public RelationalOperation Op(Expression left, RelationalOperator relationalOperator, object right) {
			if (!(right is Expression) && !(right is string) && right != null)
				right = BuildPrimitiveFromObject(right);
			return BuildRelationalOperation(left, relationalOperator, right);
		}
	}

	public static class MemberElementCollectionExtensions
	{
		/// <summary>The collection's members as elements, in order (for LINQ).</summary>
		public static IEnumerable<IElement> GetEnumerable(this IMemberElementCollection members) {
			if (members == null)
				yield break;
			foreach (object member in members)
				if (member is IElement)
					yield return (IElement)member;
		}
	}
}
