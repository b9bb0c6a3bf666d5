using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Editing;

namespace DevExpress.CodeAnalysis.Editing {
	/// <summary>
	/// Builds the syntax of a language (C# or Visual Basic) for the decompiler: what Roslyn's
	/// SyntaxGenerator builds is handed to it; the statements, accessors, operators and the
	/// expressions it lacks are the language's own (CSharpSyntaxGenerator, VisualBasicSyntaxGenerator).
	/// </summary>
	public abstract class CRSyntaxGenerator {
		protected CRSyntaxGenerator(Workspace workspace, string language) {
			Generator = SyntaxGenerator.GetGenerator(workspace ?? new AdhocWorkspace(), language);
		}
		protected SyntaxGenerator Generator { get; }

		public SyntaxNode IdentifierName(string name) => Generator.IdentifierName(name);
		public SyntaxNode GenericName(string name, IEnumerable<SyntaxNode> typeArguments) => Generator.GenericName(name, typeArguments);
		public SyntaxNode QualifiedName(SyntaxNode left, SyntaxNode right) => Generator.QualifiedName(left, right);
		public SyntaxNode TypeExpression(SpecialType specialType) => Generator.TypeExpression(specialType);
		public SyntaxNode ArrayTypeExpression(SyntaxNode type) => Generator.ArrayTypeExpression(type);
		public SyntaxNode NullableTypeExpression(SyntaxNode type) => Generator.NullableTypeExpression(type);
		public SyntaxNode LiteralExpression(object value) => Generator.LiteralExpression(value);
		public SyntaxNode NullLiteralExpression() => Generator.NullLiteralExpression();
		public SyntaxNode TrueLiteralExpression() => Generator.TrueLiteralExpression();
		public SyntaxNode FalseLiteralExpression() => Generator.FalseLiteralExpression();
		public SyntaxNode ThisExpression() => Generator.ThisExpression();
		public SyntaxNode BaseExpression() => Generator.BaseExpression();
		public SyntaxNode TypeOfExpression(SyntaxNode type) => Generator.TypeOfExpression(type);
		public SyntaxNode DefaultExpression(SyntaxNode type) => Generator.DefaultExpression(type);
		public SyntaxNode MemberAccessExpression(SyntaxNode expression, string memberName) => Generator.MemberAccessExpression(expression, memberName);
		public SyntaxNode MemberAccessExpression(SyntaxNode expression, SyntaxNode memberName) => Generator.MemberAccessExpression(expression, memberName);
		public SyntaxNode ElementAccessExpression(SyntaxNode expression, IEnumerable<SyntaxNode> arguments) => Generator.ElementAccessExpression(expression, arguments);
		public SyntaxNode InvocationExpression(SyntaxNode expression, IEnumerable<SyntaxNode> arguments) => Generator.InvocationExpression(expression, arguments);
		public SyntaxNode ObjectCreationExpression(SyntaxNode type, IEnumerable<SyntaxNode> arguments) => Generator.ObjectCreationExpression(type, arguments);
		public SyntaxNode Argument(RefKind refKind, SyntaxNode expression) => Generator.Argument(refKind, expression);
		public SyntaxNode CastExpression(SyntaxNode type, SyntaxNode expression) => Generator.CastExpression(type, expression);
		public SyntaxNode ConvertExpression(SyntaxNode type, SyntaxNode expression) => Generator.ConvertExpression(type, expression);
		public SyntaxNode TryCastExpression(SyntaxNode expression, SyntaxNode type) => Generator.TryCastExpression(expression, type);
		public SyntaxNode IsTypeExpression(SyntaxNode expression, SyntaxNode type) => Generator.IsTypeExpression(expression, type);
		public SyntaxNode ConditionalExpression(SyntaxNode condition, SyntaxNode whenTrue, SyntaxNode whenFalse) => Generator.ConditionalExpression(condition, whenTrue, whenFalse);
		public abstract SyntaxNode ArrayInitializerExpression(IEnumerable<SyntaxNode> elements);
		public SyntaxNode AddExpression(SyntaxNode left, SyntaxNode right) => Generator.AddExpression(left, right);
		public SyntaxNode SubtractExpression(SyntaxNode left, SyntaxNode right) => Generator.SubtractExpression(left, right);
		public SyntaxNode MultiplyExpression(SyntaxNode left, SyntaxNode right) => Generator.MultiplyExpression(left, right);
		public SyntaxNode DivideExpression(SyntaxNode left, SyntaxNode right) => Generator.DivideExpression(left, right);
		public SyntaxNode ModuloExpression(SyntaxNode left, SyntaxNode right) => Generator.ModuloExpression(left, right);
		public SyntaxNode BitwiseAndExpression(SyntaxNode left, SyntaxNode right) => Generator.BitwiseAndExpression(left, right);
		public SyntaxNode BitwiseOrExpression(SyntaxNode left, SyntaxNode right) => Generator.BitwiseOrExpression(left, right);
		public SyntaxNode BitwiseNotExpression(SyntaxNode operand) => Generator.BitwiseNotExpression(operand);
		public abstract SyntaxNode ExclusiveOrExpression(SyntaxNode left, SyntaxNode right);
		public SyntaxNode LogicalAndExpression(SyntaxNode left, SyntaxNode right) => Generator.LogicalAndExpression(left, right);
		public SyntaxNode LogicalOrExpression(SyntaxNode left, SyntaxNode right) => Generator.LogicalOrExpression(left, right);
		public SyntaxNode LogicalNotExpression(SyntaxNode operand) => Generator.LogicalNotExpression(operand);
		public SyntaxNode NegateExpression(SyntaxNode operand) => Generator.NegateExpression(operand);
		public SyntaxNode ValueEqualsExpression(SyntaxNode left, SyntaxNode right) => Generator.ValueEqualsExpression(left, right);
		public SyntaxNode ValueNotEqualsExpression(SyntaxNode left, SyntaxNode right) => Generator.ValueNotEqualsExpression(left, right);
		public SyntaxNode ReferenceEqualsExpression(SyntaxNode left, SyntaxNode right) => Generator.ReferenceEqualsExpression(left, right);
		public SyntaxNode ReferenceNotEqualsExpression(SyntaxNode left, SyntaxNode right) => Generator.ReferenceNotEqualsExpression(left, right);
		public SyntaxNode LessThanExpression(SyntaxNode left, SyntaxNode right) => Generator.LessThanExpression(left, right);
		public SyntaxNode LessThanOrEqualExpression(SyntaxNode left, SyntaxNode right) => Generator.LessThanOrEqualExpression(left, right);
		public SyntaxNode GreaterThanExpression(SyntaxNode left, SyntaxNode right) => Generator.GreaterThanExpression(left, right);
		public SyntaxNode GreaterThanOrEqualExpression(SyntaxNode left, SyntaxNode right) => Generator.GreaterThanOrEqualExpression(left, right);

		public SyntaxNode ExpressionStatement(SyntaxNode expression) => Generator.ExpressionStatement(expression);
		public SyntaxNode AssignmentStatement(SyntaxNode left, SyntaxNode right) => Generator.AssignmentStatement(left, right);
		public SyntaxNode ReturnStatement(SyntaxNode expression) => Generator.ReturnStatement(expression);
		public SyntaxNode ThrowStatement(SyntaxNode expression) => Generator.ThrowStatement(expression);
		public SyntaxNode LocalDeclarationStatement(SyntaxNode type, string name, SyntaxNode initializer, bool isConst) => Generator.LocalDeclarationStatement(type, name, initializer, isConst);
		public SyntaxNode IfStatement(SyntaxNode condition, IEnumerable<SyntaxNode> trueStatements, IEnumerable<SyntaxNode> falseStatements = null) => Generator.IfStatement(condition, trueStatements, falseStatements);
		public SyntaxNode WhileStatement(SyntaxNode condition, IEnumerable<SyntaxNode> statements) => Generator.WhileStatement(condition, statements);
		public SyntaxNode SwitchStatement(SyntaxNode expression, IEnumerable<SyntaxNode> sections) => Generator.SwitchStatement(expression, sections);
		public SyntaxNode SwitchSection(IEnumerable<SyntaxNode> caseExpressions, IEnumerable<SyntaxNode> statements) => Generator.SwitchSection(caseExpressions, statements);
		public SyntaxNode DefaultSwitchSection(IEnumerable<SyntaxNode> statements) => Generator.DefaultSwitchSection(statements);
		public SyntaxNode TryCatchStatement(IEnumerable<SyntaxNode> tryStatements, IEnumerable<SyntaxNode> catchClauses, IEnumerable<SyntaxNode> finallyStatements) => Generator.TryCatchStatement(tryStatements, catchClauses, finallyStatements);
		public SyntaxNode AddHandlerStatement(SyntaxNode @event, SyntaxNode handler) => Generator.AddEventHandler(@event, handler);
		public SyntaxNode RemoveHandlerStatement(SyntaxNode @event, SyntaxNode handler) => Generator.RemoveEventHandler(@event, handler);

		public SyntaxNode NamespaceDeclaration(SyntaxNode name, IEnumerable<SyntaxNode> declarations) => Generator.NamespaceDeclaration(name, declarations);
		public SyntaxNode NamespaceImportDeclaration(SyntaxNode name) => Generator.NamespaceImportDeclaration(name);
		public SyntaxNode ClassDeclaration(string name, IEnumerable<string> typeParameters, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode baseType, IEnumerable<SyntaxNode> interfaceTypes) => Generator.ClassDeclaration(name, typeParameters, accessibility, modifiers, baseType, interfaceTypes);
		public SyntaxNode StructDeclaration(string name, IEnumerable<string> typeParameters, Accessibility accessibility, DeclarationModifiers modifiers, IEnumerable<SyntaxNode> interfaceTypes) => Generator.StructDeclaration(name, typeParameters, accessibility, modifiers, interfaceTypes);
		public SyntaxNode InterfaceDeclaration(string name, IEnumerable<string> typeParameters, Accessibility accessibility, IEnumerable<SyntaxNode> interfaceTypes) => Generator.InterfaceDeclaration(name, typeParameters, accessibility, interfaceTypes);
		public SyntaxNode EnumDeclaration(string name, Accessibility accessibility) => Generator.EnumDeclaration(name, accessibility);
		public SyntaxNode EnumMember(string name, SyntaxNode expression) => Generator.EnumMember(name, expression);
		/// <summary>An enum member named by the token given (which keeps its annotations).</summary>
		public abstract SyntaxNode EnumMember(SyntaxToken name, SyntaxNode expression);
		public SyntaxNode DelegateDeclaration(string name, IEnumerable<SyntaxNode> parameters, IEnumerable<string> typeParameters, SyntaxNode returnType, Accessibility accessibility) => Generator.DelegateDeclaration(name, parameters, typeParameters, returnType, accessibility);
		public SyntaxNode FieldDeclaration(string name, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode initializer) => Generator.FieldDeclaration(name, type, accessibility, modifiers, initializer);
		/// <summary>A field named by the token given (which keeps its annotations).</summary>
		public abstract SyntaxNode FieldDeclaration(SyntaxToken name, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode initializer);
		public SyntaxNode EventDeclaration(string name, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers) => Generator.EventDeclaration(name, type, accessibility, modifiers);
		public SyntaxNode ConstructorDeclaration(string containingTypeName, IEnumerable<SyntaxNode> parameters, Accessibility accessibility, DeclarationModifiers modifiers, IEnumerable<SyntaxNode> statements) => Generator.ConstructorDeclaration(containingTypeName, parameters, accessibility, modifiers, null, statements);
		public SyntaxNode WithTypeConstraint(SyntaxNode declaration, string typeParameterName, SpecialTypeConstraintKind kinds, IEnumerable<SyntaxNode> types) => Generator.WithTypeConstraint(declaration, typeParameterName, kinds, types);
		public SyntaxNode AddMembers(SyntaxNode declaration, params SyntaxNode[] members) => Generator.AddMembers(declaration, members);
		public SyntaxNode AddMembers(SyntaxNode declaration, IEnumerable<SyntaxNode> members) => Generator.AddMembers(declaration, members);
		public SyntaxNode AddAttributes(SyntaxNode declaration, IEnumerable<SyntaxNode> attributes) => Generator.AddAttributes(declaration, attributes);
		public SyntaxNode AddAttributes(SyntaxNode declaration, params SyntaxNode[] attributes) => Generator.AddAttributes(declaration, attributes);
		public SyntaxNode AddReturnAttributes(SyntaxNode declaration, IEnumerable<SyntaxNode> attributes) => Generator.AddReturnAttributes(declaration, attributes);
		public SyntaxNode AddAttributeArguments(SyntaxNode attributeDeclaration, IEnumerable<SyntaxNode> arguments) => Generator.AddAttributeArguments(attributeDeclaration, arguments);
		public SyntaxNode AttributeArgument(SyntaxNode expression) => Generator.AttributeArgument(expression);
		public SyntaxNode AttributeArgument(string name, SyntaxNode expression) => Generator.AttributeArgument(name, expression);

		/// <summary>The operator declarations by the operator they declare (public static).</summary>
		SyntaxNode Operator(OperatorKind kind, SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) {
			return Generator.OperatorDeclaration(kind, parameters, returnType, Accessibility.Public, DeclarationModifiers.Static, statements);
		}
		public SyntaxNode ImplicitOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.ImplicitConversion, returnType, parameters, statements);
		public SyntaxNode ExplicitOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.ExplicitConversion, returnType, parameters, statements);
		public SyntaxNode AddOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.Addition, returnType, parameters, statements);
		public SyntaxNode SubtractOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.Subtraction, returnType, parameters, statements);
		public SyntaxNode MultiplyOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.Multiply, returnType, parameters, statements);
		public SyntaxNode DivideOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.Division, returnType, parameters, statements);
		public SyntaxNode ModuloOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.Modulus, returnType, parameters, statements);
		public SyntaxNode BitwiseAndOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.BitwiseAnd, returnType, parameters, statements);
		public SyntaxNode BitwiseOrOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.BitwiseOr, returnType, parameters, statements);
		public SyntaxNode ExclusiveOrOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.ExclusiveOr, returnType, parameters, statements);
		public SyntaxNode BitwiseNotOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.OnesComplement, returnType, parameters, statements);
		public SyntaxNode EqualsOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.Equality, returnType, parameters, statements);
		public SyntaxNode NotEqualsOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.Inequality, returnType, parameters, statements);
		public SyntaxNode LessThanOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.LessThan, returnType, parameters, statements);
		public SyntaxNode LessThanOrEqualsOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.LessThanOrEqual, returnType, parameters, statements);
		public SyntaxNode GreaterThanOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.GreaterThan, returnType, parameters, statements);
		public SyntaxNode GreaterThanOrEqualOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.GreaterThanOrEqual, returnType, parameters, statements);
		public SyntaxNode TrueOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.True, returnType, parameters, statements);
		public SyntaxNode FalseOperatorDeclaration(SyntaxNode returnType, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> statements) => Operator(OperatorKind.False, returnType, parameters, statements);

		// The language's own forms.
		public abstract SyntaxNode LeftShiftExpression(SyntaxNode left, SyntaxNode right);
		public abstract SyntaxNode RightShiftExpression(SyntaxNode left, SyntaxNode right);
		public abstract SyntaxNode ParenthesizedExpression(SyntaxNode expression);
		public abstract SyntaxNode AddressOfExpression(SyntaxNode operand);
		public abstract SyntaxNode PointerIndirectionExpression(SyntaxNode operand);
		/// <summary>An array of type: with its size, or with its initializer (size null).</summary>
		public abstract SyntaxNode ArrayCreation(SyntaxNode elementType, SyntaxNode size, SyntaxNode initializer);
		public abstract SyntaxNode DoStatement(IEnumerable<SyntaxNode> statements, SyntaxNode condition);
		public abstract SyntaxNode GotoStatement(string label);
		/// <summary>The label, then the statement it marks.</summary>
		public abstract IEnumerable<SyntaxNode> LabelStatement(string label, SyntaxNode statement);
		public abstract SyntaxNode ContinueWhileStatement();
		public abstract SyntaxNode ContinueDoStatement();
		public abstract SyntaxNode ContinueForStatement();
		public abstract SyntaxNode ExitWhileStatement();
		public abstract SyntaxNode ExitDoStatement();
		public abstract SyntaxNode ExitForStatement();
		public abstract SyntaxNode ExitSwitchStatement();
		public abstract SyntaxNode CatchClause(SyntaxNode type, string identifier, IEnumerable<SyntaxNode> statements, SyntaxNode filter);
		public abstract SyntaxNode BaseConstructorInitializer(IEnumerable<SyntaxNode> arguments);
		public abstract SyntaxNode ThisConstructorInitializer(IEnumerable<SyntaxNode> arguments);
		public abstract SyntaxNode TypeParameter(string name, VarianceKind variance);
		public abstract SyntaxNode WithTypeParameters(SyntaxNode declaration, IEnumerable<SyntaxNode> typeParameters);
		public abstract SyntaxNode ParameterDeclaration(string name, bool isParams, bool isExtension, SyntaxNode type, SyntaxNode defaultValue, RefKind refKind);
		public abstract SyntaxNode MethodDeclaration(SyntaxToken identifier, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> typeParameters, SyntaxNode returnType, Accessibility accessibility, DeclarationModifiers modifiers, IEnumerable<SyntaxNode> statements);
		public abstract SyntaxNode PropertyDeclaration(SyntaxToken identifier, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode getter, SyntaxNode setter);
		public abstract SyntaxNode IndexerDeclaration(IEnumerable<SyntaxNode> parameters, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode getter, SyntaxNode setter);
		public abstract SyntaxNode CustomEventDeclaration(string name, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode adder, SyntaxNode remover);
		public abstract SyntaxNode ModuleDeclaration(string name, IEnumerable<string> typeParameters, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode baseType, IEnumerable<SyntaxNode> interfaceTypes);
		/// <summary>Accessors: null statements give an accessor without a body (an auto-property's).</summary>
		public abstract SyntaxNode Getter(IEnumerable<SyntaxNode> statements);
		public abstract SyntaxNode Setter(IEnumerable<SyntaxNode> statements, bool isPrivate = false);
		public abstract SyntaxNode Adder(IEnumerable<SyntaxNode> statements);
		public abstract SyntaxNode Remover(IEnumerable<SyntaxNode> statements);
	}
}
