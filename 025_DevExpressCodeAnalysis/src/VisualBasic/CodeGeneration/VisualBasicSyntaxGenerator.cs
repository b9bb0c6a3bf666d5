using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeAnalysis.Editing;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Editing;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic.CodeGeneration {
	/// <summary>
	/// The decompiler's Visual Basic syntax: Exit and Continue name the construct they leave.
	/// </summary>
	public class VisualBasicSyntaxGenerator : CRSyntaxGenerator {
		public VisualBasicSyntaxGenerator(Workspace workspace, string language) : base(workspace, language ?? LanguageNames.VisualBasic) {
		}
		static SyntaxList<StatementSyntax> Statements(IEnumerable<SyntaxNode> statements) {
			return SyntaxFactory.List((statements ?? Enumerable.Empty<SyntaxNode>()).Select(node => node as StatementSyntax ?? SyntaxFactory.ExpressionStatement((ExpressionSyntax)node)));
		}
		static ExpressionSyntax Parenthesize(SyntaxNode node) {
			var expression = (ExpressionSyntax)node;
			return expression is IdentifierNameSyntax || expression is LiteralExpressionSyntax || expression is ParenthesizedExpressionSyntax || expression is MemberAccessExpressionSyntax || expression is InvocationExpressionSyntax
				? expression : SyntaxFactory.ParenthesizedExpression(expression);
		}
		public override SyntaxNode FieldDeclaration(SyntaxToken name, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode initializer) {
			var field = (FieldDeclarationSyntax)Generator.FieldDeclaration(name.ValueText, type, accessibility, modifiers, initializer);
			var identifier = field.Declarators[0].Names[0].Identifier;
			return field.ReplaceToken(identifier, name);
		}
		public override SyntaxNode EnumMember(SyntaxToken name, SyntaxNode expression) {
			var member = SyntaxFactory.EnumMemberDeclaration(name);
			return expression == null ? member : member.WithInitializer(SyntaxFactory.EqualsValue((ExpressionSyntax)expression));
		}
		public override SyntaxNode ExclusiveOrExpression(SyntaxNode left, SyntaxNode right) => SyntaxFactory.ExclusiveOrExpression(Parenthesize(left), Parenthesize(right));
		public override SyntaxNode LeftShiftExpression(SyntaxNode left, SyntaxNode right) => SyntaxFactory.LeftShiftExpression(Parenthesize(left), Parenthesize(right));
		public override SyntaxNode RightShiftExpression(SyntaxNode left, SyntaxNode right) => SyntaxFactory.RightShiftExpression(Parenthesize(left), Parenthesize(right));
		public override SyntaxNode ParenthesizedExpression(SyntaxNode expression) => SyntaxFactory.ParenthesizedExpression((ExpressionSyntax)expression);
		public override SyntaxNode AddressOfExpression(SyntaxNode operand) => SyntaxFactory.AddressOfExpression(Parenthesize(operand));
		/// <summary>Visual Basic has no pointers: the operand stands for what it points at.</summary>
		public override SyntaxNode PointerIndirectionExpression(SyntaxNode operand) => operand;
		public override SyntaxNode ArrayInitializerExpression(IEnumerable<SyntaxNode> elements) {
			return SyntaxFactory.CollectionInitializer(SyntaxFactory.SeparatedList(elements.Cast<ExpressionSyntax>()));
		}
		public override SyntaxNode ArrayCreation(SyntaxNode elementType, SyntaxNode size, SyntaxNode initializer) {
			// A Visual Basic array is declared by its upper bound, one less than its size.
			ArgumentListSyntax bounds = size == null ? null : SyntaxFactory.ArgumentList(SyntaxFactory.SingletonSeparatedList<ArgumentSyntax>(
				SyntaxFactory.SimpleArgument(SyntaxFactory.SubtractExpression(Parenthesize(size), SyntaxFactory.NumericLiteralExpression(SyntaxFactory.Literal(1))))));
			var init = (CollectionInitializerSyntax)initializer ?? SyntaxFactory.CollectionInitializer();
			var rank = size == null ? SyntaxFactory.SingletonList(SyntaxFactory.ArrayRankSpecifier()) : default(SyntaxList<ArrayRankSpecifierSyntax>);
			return SyntaxFactory.ArrayCreationExpression(SyntaxFactory.Token(SyntaxKind.NewKeyword), default(SyntaxList<AttributeListSyntax>), (TypeSyntax)elementType, bounds, rank, init);
		}
		public override SyntaxNode DoStatement(IEnumerable<SyntaxNode> statements, SyntaxNode condition) {
			return SyntaxFactory.DoLoopWhileBlock(SyntaxFactory.SimpleDoStatement(), Statements(statements), SyntaxFactory.LoopWhileStatement(SyntaxFactory.WhileClause((ExpressionSyntax)condition)));
		}
		public override SyntaxNode GotoStatement(string label) => SyntaxFactory.GoToStatement(SyntaxFactory.IdentifierLabel(SyntaxFactory.Identifier(label)));
		public override IEnumerable<SyntaxNode> LabelStatement(string label, SyntaxNode statement) {
			yield return SyntaxFactory.LabelStatement(SyntaxFactory.Identifier(label));
			yield return statement;
		}
		public override SyntaxNode ContinueWhileStatement() => SyntaxFactory.ContinueWhileStatement();
		public override SyntaxNode ContinueDoStatement() => SyntaxFactory.ContinueDoStatement();
		public override SyntaxNode ContinueForStatement() => SyntaxFactory.ContinueForStatement();
		public override SyntaxNode ExitWhileStatement() => SyntaxFactory.ExitWhileStatement();
		public override SyntaxNode ExitDoStatement() => SyntaxFactory.ExitDoStatement();
		public override SyntaxNode ExitForStatement() => SyntaxFactory.ExitForStatement();
		public override SyntaxNode ExitSwitchStatement() => SyntaxFactory.ExitSelectStatement();
		public override SyntaxNode CatchClause(SyntaxNode type, string identifier, IEnumerable<SyntaxNode> statements, SyntaxNode filter) {
			var name = SyntaxFactory.IdentifierName(identifier ?? "ex");
			var statement = type == null ? SyntaxFactory.CatchStatement() : SyntaxFactory.CatchStatement(name, SyntaxFactory.SimpleAsClause((TypeSyntax)type), null);
			if (filter != null)
				statement = statement.WithWhenClause(SyntaxFactory.CatchFilterClause((ExpressionSyntax)filter));
			return SyntaxFactory.CatchBlock(statement, Statements(statements));
		}
		static SyntaxNode ConstructorCall(ExpressionSyntax target, IEnumerable<SyntaxNode> arguments) {
			var list = SyntaxFactory.ArgumentList(SyntaxFactory.SeparatedList<ArgumentSyntax>(arguments.Select(a => a as ArgumentSyntax ?? SyntaxFactory.SimpleArgument((ExpressionSyntax)a))));
			return SyntaxFactory.ExpressionStatement(SyntaxFactory.InvocationExpression(SyntaxFactory.SimpleMemberAccessExpression(target, SyntaxFactory.Token(SyntaxKind.DotToken), SyntaxFactory.IdentifierName("New")), list));
		}
		public override SyntaxNode BaseConstructorInitializer(IEnumerable<SyntaxNode> arguments) => ConstructorCall(SyntaxFactory.MyBaseExpression(), arguments);
		public override SyntaxNode ThisConstructorInitializer(IEnumerable<SyntaxNode> arguments) => ConstructorCall(SyntaxFactory.MeExpression(), arguments);
		public override SyntaxNode TypeParameter(string name, VarianceKind variance) {
			SyntaxToken varianceKeyword = variance == VarianceKind.In ? SyntaxFactory.Token(SyntaxKind.InKeyword) : variance == VarianceKind.Out ? SyntaxFactory.Token(SyntaxKind.OutKeyword) : default(SyntaxToken);
			return SyntaxFactory.TypeParameter(varianceKeyword, SyntaxFactory.Identifier(name), null);
		}
		public override SyntaxNode WithTypeParameters(SyntaxNode declaration, IEnumerable<SyntaxNode> typeParameters) {
			if (!typeParameters.Any())
				return declaration;
			var list = SyntaxFactory.TypeParameterList(typeParameters.Cast<TypeParameterSyntax>().ToArray());
			switch (declaration) {
				case MethodBlockSyntax method: return method.WithSubOrFunctionStatement(method.SubOrFunctionStatement.WithTypeParameterList(list));
				case ClassBlockSyntax @class: return @class.WithClassStatement(@class.ClassStatement.WithTypeParameterList(list));
				case StructureBlockSyntax @struct: return @struct.WithStructureStatement(@struct.StructureStatement.WithTypeParameterList(list));
				case InterfaceBlockSyntax @interface: return @interface.WithInterfaceStatement(@interface.InterfaceStatement.WithTypeParameterList(list));
				case DelegateStatementSyntax @delegate: return @delegate.WithTypeParameterList(list);
			}
			return declaration;
		}
		public override SyntaxNode ParameterDeclaration(string name, bool isParams, bool isExtension, SyntaxNode type, SyntaxNode defaultValue, RefKind refKind) {
			var parameter = (ParameterSyntax)Generator.ParameterDeclaration(name, type, defaultValue, refKind);
			if (isParams)
				parameter = parameter.AddModifiers(SyntaxFactory.Token(SyntaxKind.ParamArrayKeyword));
			return parameter;
		}
		public override SyntaxNode MethodDeclaration(SyntaxToken identifier, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> typeParameters, SyntaxNode returnType, Accessibility accessibility, DeclarationModifiers modifiers, IEnumerable<SyntaxNode> statements) {
			var method = Generator.MethodDeclaration(identifier.ValueText, parameters, null, returnType, accessibility, modifiers, statements);
			return typeParameters == null ? method : WithTypeParameters(method, typeParameters);
		}
		static SyntaxList<AccessorBlockSyntax> Accessors(params SyntaxNode[] accessors) {
			return SyntaxFactory.List(accessors.OfType<AccessorBlockSyntax>());
		}
		public override SyntaxNode PropertyDeclaration(SyntaxToken identifier, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode getter, SyntaxNode setter) {
			var property = Generator.PropertyDeclaration(identifier.ValueText, type, accessibility, modifiers);
			return property is PropertyBlockSyntax block ? block.WithAccessors(Accessors(getter, setter)) : property;
		}
		public override SyntaxNode IndexerDeclaration(IEnumerable<SyntaxNode> parameters, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode getter, SyntaxNode setter) {
			var indexer = Generator.IndexerDeclaration(parameters, type, accessibility, modifiers);
			return indexer is PropertyBlockSyntax block ? block.WithAccessors(Accessors(getter, setter)) : indexer;
		}
		public override SyntaxNode CustomEventDeclaration(string name, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode adder, SyntaxNode remover) {
			var @event = Generator.CustomEventDeclaration(name, type, accessibility, modifiers);
			return @event is EventBlockSyntax block ? block.WithAccessors(Accessors(adder, remover)) : @event;
		}
		public override SyntaxNode ModuleDeclaration(string name, IEnumerable<string> typeParameters, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode baseType, IEnumerable<SyntaxNode> interfaceTypes) {
			return SyntaxFactory.ModuleBlock(SyntaxFactory.ModuleStatement(SyntaxFactory.Identifier(name)).WithModifiers(SyntaxFactory.TokenList(AccessibilityToken(accessibility))));
		}
		static SyntaxToken AccessibilityToken(Accessibility accessibility) {
			switch (accessibility) {
				case Accessibility.Private: return SyntaxFactory.Token(SyntaxKind.PrivateKeyword);
				case Accessibility.Internal: return SyntaxFactory.Token(SyntaxKind.FriendKeyword);
				case Accessibility.Protected: return SyntaxFactory.Token(SyntaxKind.ProtectedKeyword);
			}
			return SyntaxFactory.Token(SyntaxKind.PublicKeyword);
		}
		public override SyntaxNode Getter(IEnumerable<SyntaxNode> statements) => SyntaxFactory.GetAccessorBlock(SyntaxFactory.GetAccessorStatement(), Statements(statements));
		public override SyntaxNode Setter(IEnumerable<SyntaxNode> statements, bool isPrivate = false) {
			var statement = SyntaxFactory.SetAccessorStatement();
			if (isPrivate)
				statement = statement.WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PrivateKeyword)));
			return SyntaxFactory.SetAccessorBlock(statement, Statements(statements));
		}
		public override SyntaxNode Adder(IEnumerable<SyntaxNode> statements) => SyntaxFactory.AddHandlerAccessorBlock(SyntaxFactory.AddHandlerAccessorStatement(), Statements(statements));
		public override SyntaxNode Remover(IEnumerable<SyntaxNode> statements) => SyntaxFactory.RemoveHandlerAccessorBlock(SyntaxFactory.RemoveHandlerAccessorStatement(), Statements(statements));
	}
}
