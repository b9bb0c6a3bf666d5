using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeAnalysis.Editing;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Editing;

namespace DevExpress.CodeAnalysis.CSharp.CodeGeneration {
	/// <summary>
	/// The decompiler's C# syntax: C# has one break and one continue for every loop and switch.
	/// </summary>
	public class CSharpSyntaxGenerator : CRSyntaxGenerator {
		public CSharpSyntaxGenerator(Workspace workspace, string language) : base(workspace, language ?? LanguageNames.CSharp) {
		}
		static BlockSyntax Block(IEnumerable<SyntaxNode> statements) {
			return SyntaxFactory.Block((statements ?? Enumerable.Empty<SyntaxNode>()).Select(AsStatement));
		}
		static StatementSyntax AsStatement(SyntaxNode node) {
			return node as StatementSyntax ?? SyntaxFactory.ExpressionStatement((ExpressionSyntax)node);
		}
		static ExpressionSyntax Parenthesize(SyntaxNode node) {
			var expression = (ExpressionSyntax)node;
			return expression is IdentifierNameSyntax || expression is LiteralExpressionSyntax || expression is ParenthesizedExpressionSyntax || expression is MemberAccessExpressionSyntax || expression is InvocationExpressionSyntax
				? expression : SyntaxFactory.ParenthesizedExpression(expression);
		}
		public override SyntaxNode FieldDeclaration(SyntaxToken name, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode initializer) {
			var field = (FieldDeclarationSyntax)Generator.FieldDeclaration(name.ValueText, type, accessibility, modifiers, initializer);
			var variable = field.Declaration.Variables[0];
			return field.ReplaceToken(variable.Identifier, name);
		}
		public override SyntaxNode EnumMember(SyntaxToken name, SyntaxNode expression) {
			var member = SyntaxFactory.EnumMemberDeclaration(name);
			return expression == null ? member : member.WithEqualsValue(SyntaxFactory.EqualsValueClause((ExpressionSyntax)expression));
		}
		public override SyntaxNode ExclusiveOrExpression(SyntaxNode left, SyntaxNode right) => SyntaxFactory.BinaryExpression(SyntaxKind.ExclusiveOrExpression, Parenthesize(left), Parenthesize(right));
		public override SyntaxNode LeftShiftExpression(SyntaxNode left, SyntaxNode right) => SyntaxFactory.BinaryExpression(SyntaxKind.LeftShiftExpression, Parenthesize(left), Parenthesize(right));
		public override SyntaxNode RightShiftExpression(SyntaxNode left, SyntaxNode right) => SyntaxFactory.BinaryExpression(SyntaxKind.RightShiftExpression, Parenthesize(left), Parenthesize(right));
		public override SyntaxNode ParenthesizedExpression(SyntaxNode expression) => SyntaxFactory.ParenthesizedExpression((ExpressionSyntax)expression);
		public override SyntaxNode AddressOfExpression(SyntaxNode operand) => SyntaxFactory.PrefixUnaryExpression(SyntaxKind.AddressOfExpression, Parenthesize(operand));
		public override SyntaxNode PointerIndirectionExpression(SyntaxNode operand) => SyntaxFactory.PrefixUnaryExpression(SyntaxKind.PointerIndirectionExpression, Parenthesize(operand));
		public override SyntaxNode ArrayInitializerExpression(IEnumerable<SyntaxNode> elements) {
			return SyntaxFactory.InitializerExpression(SyntaxKind.ArrayInitializerExpression, SyntaxFactory.SeparatedList(elements.Cast<ExpressionSyntax>()));
		}
		public override SyntaxNode ArrayCreation(SyntaxNode elementType, SyntaxNode size, SyntaxNode initializer) {
			var rank = SyntaxFactory.ArrayRankSpecifier(SyntaxFactory.SingletonSeparatedList(size != null ? (ExpressionSyntax)size : SyntaxFactory.OmittedArraySizeExpression()));
			return SyntaxFactory.ArrayCreationExpression(SyntaxFactory.ArrayType((TypeSyntax)elementType, SyntaxFactory.SingletonList(rank)), (InitializerExpressionSyntax)initializer);
		}
		public override SyntaxNode DoStatement(IEnumerable<SyntaxNode> statements, SyntaxNode condition) => SyntaxFactory.DoStatement(Block(statements), (ExpressionSyntax)condition);
		public override SyntaxNode GotoStatement(string label) => SyntaxFactory.GotoStatement(SyntaxKind.GotoStatement, SyntaxFactory.IdentifierName(label));
		public override IEnumerable<SyntaxNode> LabelStatement(string label, SyntaxNode statement) {
			yield return SyntaxFactory.LabeledStatement(label, AsStatement(statement));
		}
		public override SyntaxNode ContinueWhileStatement() => SyntaxFactory.ContinueStatement();
		public override SyntaxNode ContinueDoStatement() => SyntaxFactory.ContinueStatement();
		public override SyntaxNode ContinueForStatement() => SyntaxFactory.ContinueStatement();
		public override SyntaxNode ExitWhileStatement() => SyntaxFactory.BreakStatement();
		public override SyntaxNode ExitDoStatement() => SyntaxFactory.BreakStatement();
		public override SyntaxNode ExitForStatement() => SyntaxFactory.BreakStatement();
		public override SyntaxNode ExitSwitchStatement() => SyntaxFactory.BreakStatement();
		public override SyntaxNode CatchClause(SyntaxNode type, string identifier, IEnumerable<SyntaxNode> statements, SyntaxNode filter) {
			CatchDeclarationSyntax declaration = type == null ? null : identifier == null
				? SyntaxFactory.CatchDeclaration((TypeSyntax)type)
				: SyntaxFactory.CatchDeclaration((TypeSyntax)type, SyntaxFactory.Identifier(identifier));
			CatchFilterClauseSyntax filterClause = filter == null ? null : SyntaxFactory.CatchFilterClause((ExpressionSyntax)filter);
			return SyntaxFactory.CatchClause(declaration, filterClause, Block(statements));
		}
		static ArgumentListSyntax Arguments(IEnumerable<SyntaxNode> arguments) {
			return SyntaxFactory.ArgumentList(SyntaxFactory.SeparatedList(arguments.Select(a => a as ArgumentSyntax ?? SyntaxFactory.Argument((ExpressionSyntax)a))));
		}
		public override SyntaxNode BaseConstructorInitializer(IEnumerable<SyntaxNode> arguments) => SyntaxFactory.ConstructorInitializer(SyntaxKind.BaseConstructorInitializer, Arguments(arguments));
		public override SyntaxNode ThisConstructorInitializer(IEnumerable<SyntaxNode> arguments) => SyntaxFactory.ConstructorInitializer(SyntaxKind.ThisConstructorInitializer, Arguments(arguments));
		public override SyntaxNode TypeParameter(string name, VarianceKind variance) {
			var parameter = SyntaxFactory.TypeParameter(name);
			if (variance == VarianceKind.In)
				return parameter.WithVarianceKeyword(SyntaxFactory.Token(SyntaxKind.InKeyword));
			if (variance == VarianceKind.Out)
				return parameter.WithVarianceKeyword(SyntaxFactory.Token(SyntaxKind.OutKeyword));
			return parameter;
		}
		public override SyntaxNode WithTypeParameters(SyntaxNode declaration, IEnumerable<SyntaxNode> typeParameters) {
			var list = typeParameters.Any() ? SyntaxFactory.TypeParameterList(SyntaxFactory.SeparatedList(typeParameters.Cast<TypeParameterSyntax>())) : null;
			switch (declaration) {
				case MethodDeclarationSyntax method: return method.WithTypeParameterList(list);
				case TypeDeclarationSyntax type: return type.WithTypeParameterList(list);
				case DelegateDeclarationSyntax @delegate: return @delegate.WithTypeParameterList(list);
			}
			return declaration;
		}
		public override SyntaxNode ParameterDeclaration(string name, bool isParams, bool isExtension, SyntaxNode type, SyntaxNode defaultValue, RefKind refKind) {
			var parameter = SyntaxFactory.Parameter(SyntaxFactory.Identifier(name)).WithType((TypeSyntax)type);
			var modifiers = new List<SyntaxToken>();
			if (isExtension)
				modifiers.Add(SyntaxFactory.Token(SyntaxKind.ThisKeyword));
			if (isParams)
				modifiers.Add(SyntaxFactory.Token(SyntaxKind.ParamsKeyword));
			if (refKind == RefKind.Ref)
				modifiers.Add(SyntaxFactory.Token(SyntaxKind.RefKeyword));
			else if (refKind == RefKind.Out)
				modifiers.Add(SyntaxFactory.Token(SyntaxKind.OutKeyword));
			else if (refKind == RefKind.In)
				modifiers.Add(SyntaxFactory.Token(SyntaxKind.InKeyword));
			if (defaultValue != null)
				parameter = parameter.WithDefault(SyntaxFactory.EqualsValueClause((ExpressionSyntax)defaultValue));
			return parameter.WithModifiers(SyntaxFactory.TokenList(modifiers));
		}
		public override SyntaxNode MethodDeclaration(SyntaxToken identifier, IEnumerable<SyntaxNode> parameters, IEnumerable<SyntaxNode> typeParameters, SyntaxNode returnType, Accessibility accessibility, DeclarationModifiers modifiers, IEnumerable<SyntaxNode> statements) {
			var method = (MethodDeclarationSyntax)Generator.MethodDeclaration(identifier.ValueText, parameters, null, returnType, accessibility, modifiers, statements);
			method = method.WithIdentifier(identifier);
			return typeParameters == null ? method : WithTypeParameters(method, typeParameters);
		}
		static AccessorListSyntax Accessors(params SyntaxNode[] accessors) {
			return SyntaxFactory.AccessorList(SyntaxFactory.List(accessors.OfType<AccessorDeclarationSyntax>()));
		}
		public override SyntaxNode PropertyDeclaration(SyntaxToken identifier, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode getter, SyntaxNode setter) {
			var property = (PropertyDeclarationSyntax)Generator.PropertyDeclaration(identifier.ValueText, type, accessibility, modifiers);
			return property.WithIdentifier(identifier).WithAccessorList(Accessors(getter, setter));
		}
		public override SyntaxNode IndexerDeclaration(IEnumerable<SyntaxNode> parameters, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode getter, SyntaxNode setter) {
			var indexer = (IndexerDeclarationSyntax)Generator.IndexerDeclaration(parameters, type, accessibility, modifiers);
			return indexer.WithAccessorList(Accessors(getter, setter));
		}
		public override SyntaxNode CustomEventDeclaration(string name, SyntaxNode type, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode adder, SyntaxNode remover) {
			var @event = (EventDeclarationSyntax)Generator.CustomEventDeclaration(name, type, accessibility, modifiers);
			return @event.WithAccessorList(Accessors(adder, remover));
		}
		public override SyntaxNode ModuleDeclaration(string name, IEnumerable<string> typeParameters, Accessibility accessibility, DeclarationModifiers modifiers, SyntaxNode baseType, IEnumerable<SyntaxNode> interfaceTypes) {
			return Generator.ClassDeclaration(name, typeParameters, accessibility, modifiers | DeclarationModifiers.Static, baseType, interfaceTypes);
		}
		static SyntaxNode Accessor(SyntaxKind kind, IEnumerable<SyntaxNode> statements) {
			var accessor = SyntaxFactory.AccessorDeclaration(kind);
			return statements == null ? accessor.WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken)) : accessor.WithBody(Block(statements));
		}
		public override SyntaxNode Getter(IEnumerable<SyntaxNode> statements) => Accessor(SyntaxKind.GetAccessorDeclaration, statements);
		public override SyntaxNode Setter(IEnumerable<SyntaxNode> statements, bool isPrivate = false) {
			var setter = (AccessorDeclarationSyntax)Accessor(SyntaxKind.SetAccessorDeclaration, statements);
			return isPrivate ? setter.WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PrivateKeyword))) : setter;
		}
		public override SyntaxNode Adder(IEnumerable<SyntaxNode> statements) => Accessor(SyntaxKind.AddAccessorDeclaration, statements ?? Enumerable.Empty<SyntaxNode>());
		public override SyntaxNode Remover(IEnumerable<SyntaxNode> statements) => Accessor(SyntaxKind.RemoveAccessorDeclaration, statements ?? Enumerable.Empty<SyntaxNode>());
	}
}
