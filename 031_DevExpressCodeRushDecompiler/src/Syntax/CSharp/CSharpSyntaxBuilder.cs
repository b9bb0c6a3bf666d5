/*
 * Builds C# syntax trees with the Roslyn syntax factory, as the C# member of a family of
 * language-specific syntax builders. Overrides of the base builder create declarations, accessors,
 * attribute lists and compilation units, then reshape them: they append statements, attach
 * comments, turn a Finalize pattern into a destructor and add unsafe or extern modifiers. The
 * constructor creates the Compilation once, and the expression and type-expression sub-builders
 * are created through factory overrides that hand them this instance. Most reshaping methods hand
 * back their input unchanged when a node is not of the expected kind, while InlineTempVariables
 * signals failure with null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Attributes;
using DevExpress.Xpf.CodeView.Categorized;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Classification;

namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp {
	public class CSharpSyntaxBuilder : SyntaxBuilder {
		/// <summary>
		/// The Compilation is created here, after the base constructor has run, so
		/// CreateCompilation can read CompilationName set up by the base class.
		/// </summary>
		public CSharpSyntaxBuilder(IAssemblyItem item, Context context) : base(item, "C#", context) {
			Compilation = CreateCompilation();
		}

		/// <summary>
		/// Yields null both when no names are given and when the sequence is empty, so callers
		/// never get an empty `&lt;&gt;` list.
		/// </summary>
		TypeParameterListSyntax AsTypeParameterList(IEnumerable<string> typeParameterNames) {
			var typeParameterList = typeParameterNames != null ? SyntaxFactory.TypeParameterList(SyntaxFactory.SeparatedList(typeParameterNames.Select(name => SyntaxFactory.TypeParameter(name)))) : null;
			if (typeParameterList != null)
				if (typeParameterList.Parameters.Count == 0) typeParameterList = null;
			return typeParameterList;
		}

		/// <summary>
		/// With attributes set, the declarations are treated as assembly-level attribute lists and
		/// the member list is left empty. Otherwise they are treated as type or namespace members,
		/// with no attribute lists.
		/// </summary>
		protected override SyntaxNode CompilationUnitInternal(IEnumerable<SyntaxNode> usings, IEnumerable<SyntaxNode> declarations, bool attributes) {
			if (!attributes) 
				return SyntaxFactory.CompilationUnit(default(SyntaxList<ExternAliasDirectiveSyntax>), usings.ToSyntaxList<UsingDirectiveSyntax>(), default(SyntaxList<AttributeListSyntax>), declarations.ToSyntaxList<MemberDeclarationSyntax>());
			return SyntaxFactory.CompilationUnit(default(SyntaxList<ExternAliasDirectiveSyntax>), usings.ToSyntaxList<UsingDirectiveSyntax>(), declarations.ToSyntaxList<AttributeListSyntax>(), default(SyntaxList<MemberDeclarationSyntax>));
		}

		protected override ExpressionSyntaxBuilder CreateExpressionSyntaxBuilder() {
			return new CSharpExpressionSyntaxBuilder(this);
		}
		protected override TypeExpressionSyntaxBuilder CreateTypeExpressionSyntaxBuilder() {
			return new CSharpTypeExpressionSyntaxBuilder(this);
		}
		/// <summary>
		/// An empty C# compilation named after the item, with no syntax trees and no references.
		/// </summary>
		protected override Compilation CreateCompilation() {
			return CSharpCompilation.Create(CompilationName);
		}

		/// <summary>
		/// A fresh end-of-line trivia on each read; it is used throughout to force line breaks
		/// before or after generated nodes.
		/// </summary>
		protected override SyntaxTrivia EOL { get { return SyntaxFactoryUtil.EndOfLineTrivia(); } }
		protected override bool SupportsModule { get { return false; } }
		protected override bool SupportsExtensionMethod { get { return true; } }
		protected override bool SupportsAutoImplementedPropertiesAccessors { get { return true; } }
		protected override bool SupportsDynamicType { get { return true; } }
		protected override bool SupportsOutParameter { get { return true; } }

		protected override SyntaxNode AttributeInternal(SyntaxNode name) {
			return SyntaxFactory.Attribute((NameSyntax)name);
		}

		/// <summary>
		/// The rules come in this fixed order, ending with local renaming. That last rule is fed
		/// the names recorded in the PDB for this method handle, so it sees locals after all the
		/// earlier rewrites.
		/// </summary>
		protected override IEnumerable<INormalizeRule> GetNormalizeRules(MethodDefinitionHandle handle) {
			yield return new RemoveUnusedVariablesRule();
			yield return new MoveDeclarationNearReferenceRule();
			yield return new RemoveRedundantReturnRule();
			yield return new RemoveEmptyIfRule();
			yield return new ConditionalExpressionRule();
			yield return new SimplifyExpressionRule();
			yield return new ArrayInitializerExpressionRule();
			yield return new FlattenTryCatchFinallyRule();
			yield return new WhileToForRule();
			yield return new TryFinallyToUsingRule();
			yield return new UsingToForEachRule();
			yield return new MoveInitializationToDeclarationRule();
			yield return new InlineAnonymousDelegateRule(this);
			yield return new IfToConditionalExpressionRule();
			yield return new InlineTempVariableRule();
			yield return new RenameLocalVariableRule(PdbHelper.GetLocalVariablesNamesMap(handle));
		}

		/// <summary>
		/// The name token of a declaration: a field's first variable's; other declaration kinds throw.
		/// </summary>
		public override SyntaxToken ExtractIdentifier(SyntaxNode declaration) {
			if (declaration is BaseTypeDeclarationSyntax)
				return ((BaseTypeDeclarationSyntax)declaration).Identifier;
			if (declaration is DelegateDeclarationSyntax)
				return ((DelegateDeclarationSyntax)declaration).Identifier;
			if (declaration is BaseFieldDeclarationSyntax)
				return ((BaseFieldDeclarationSyntax)declaration).Declaration.Variables.First().Identifier;
			if (declaration is EnumMemberDeclarationSyntax)
				return ((EnumMemberDeclarationSyntax)declaration).Identifier;
			if (declaration is MethodDeclarationSyntax)
				return ((MethodDeclarationSyntax)declaration).Identifier;
			if (declaration is ConstructorDeclarationSyntax)
				return ((ConstructorDeclarationSyntax)declaration).Identifier;
			if (declaration is PropertyDeclarationSyntax)
				return ((PropertyDeclarationSyntax)declaration).Identifier;
			if (declaration is EventDeclarationSyntax)
				return ((EventDeclarationSyntax)declaration).Identifier;
			throw new System.Exception();
		}

		/// <summary>
		/// Only the first direct child block is extended, so an expression-bodied or body-less
		/// method comes back unchanged. Every entry must be a StatementSyntax, because any other
		/// node becomes null after the `as` cast.
		/// </summary>
		protected override SyntaxNode AddStatements(SyntaxNode method, IEnumerable<SyntaxNode> statements) {
			var block = method.ChildNodes().FirstOrDefault(node => node is BlockSyntax) as BlockSyntax;
			if (null == block) return method;
			var statementsCasted = statements.Select(statement => statement as StatementSyntax);
			var newBlock = block.AddStatements(statementsCasted.ToArray());
			return method.ReplaceNode((SyntaxNode)block, newBlock);
		}

		/// <summary>
		/// If either argument is the wrong kind, the constructor comes back untouched. The leading
		/// end-of-line puts `: base(...)` or `: this(...)` on its own line.
		/// </summary>
		protected override SyntaxNode AddConstructorInitializer(SyntaxNode constructor, SyntaxNode initializer) {
			var ctor = constructor as ConstructorDeclarationSyntax;
			if (null == ctor) return constructor;

			var initializerSyntax = initializer as ConstructorInitializerSyntax;
			if (null == initializerSyntax) return constructor;

			return ctor.WithInitializer(initializerSyntax.WithLeadingTrivia(EOL));
		}

		/// <summary>
		/// A null entry is skipped entirely, while an empty string adds only a line break, which
		/// gives a blank line. For a node with a body, the comments become the leading trivia of
		/// the closing brace, so they appear as the last lines inside the block.
		/// </summary>
		public override SyntaxNode AddComments(SyntaxNode node, IEnumerable<string> comments) {
			var commentTrivias = new List<SyntaxTrivia>();
			foreach (var comment in comments) {
				if (comment != null) {
					if (!string.IsNullOrEmpty(comment))
						commentTrivias.Add(SyntaxFactoryUtil.SingleLineCommentTrivia(comment));
					commentTrivias.Add(EOL);
				}
			}
			var block = node.ChildNodes().FirstOrDefault(child => child is BlockSyntax) as BlockSyntax;
			if (null != block) {
				var closeBraceToken = block.CloseBraceToken.WithLeadingTrivia(commentTrivias);
				var replaceBlock = block.WithCloseBraceToken(closeBraceToken);
				return node.ReplaceNode(block, replaceBlock);
			}
			// Without a block, the comments go in front of the node, with one more line break.
			// WithLeadingTrivia replaces the node's existing leading trivia rather than adding to
			// it.
			commentTrivias.Add(EOL);
			return node.WithLeadingTrivia(commentTrivias);
		}

		/// <summary>
		/// Tags the base constructor output with the declaring type's name plus navigation and
		/// declaration annotations, so the generated constructor can be linked back to its
		/// metadata.
		/// </summary>
		protected override SyntaxNode ConstructorDefinition(MethodDefinitionInfo methodInfo, IEnumerable<SyntaxNode> parameters, List<SyntaxNode> statements) {
			return base.ConstructorDefinition(methodInfo, parameters, statements)
						.WithAnnotations(methodInfo.DeclaringType.Name, methodInfo.NavLinkAnnotation, methodInfo.DeclarationAnnotation);
		}

		/// <summary>
		/// An empty array asks for an accessor with an empty body, and null asks for one without a
		/// body. Keeping these apart is what lets CodeGenerator.Getter tell the two cases apart.
		/// The get keyword is annotated with a navigation link to the accessor's method definition.
		/// </summary>
		protected override SyntaxNode GetterDefinition(MethodDefinitionInfo getAccessorInfo, bool withBody) {
			SyntaxNode[] statements = withBody ? new SyntaxNode[] { } : null;
			var autoPropertyStatements = statements;
			return CodeGenerator.Getter(autoPropertyStatements).WithAnnotations((ushort)SyntaxKind.GetKeyword, Annotations.NavLinkAnnotation(Assembly, getAccessorInfo.Definition));
		}

		/// <summary>
		/// Same null-versus-empty-array convention as GetterDefinition. isPrivateSetter is passed
		/// through so the setter can carry its own accessibility.
		/// </summary>
		protected override SyntaxNode SetterDefinition(MethodDefinitionInfo setAccessorInfo, bool withBody, bool isPrivateSetter) {
			SyntaxNode[] statements = withBody ? new SyntaxNode[] { } : null;
			var autoPropertyStatements = statements;
			return CodeGenerator.Setter(autoPropertyStatements, isPrivateSetter).WithAnnotations((ushort)SyntaxKind.SetKeyword, Annotations.NavLinkAnnotation(Assembly, setAccessorInfo.Definition));
		}

		/// <summary>
		/// Same body convention as the property accessors, annotated on the add keyword.
		/// </summary>
		protected override SyntaxNode AdderDefinition(MethodDefinitionInfo addAccessorInfo, bool withBody) {
			SyntaxNode[] statements = withBody ? new SyntaxNode[] { } : null;
			var autoEventStatements = statements;
			return CodeGenerator.Adder(autoEventStatements).WithAnnotations((ushort)SyntaxKind.AddKeyword, Annotations.NavLinkAnnotation(Assembly, addAccessorInfo.Definition));
		}

		/// <summary>
		/// Same body convention, annotated on the remove keyword.
		/// </summary>
		protected override SyntaxNode RemoverDefinition(MethodDefinitionInfo removeAccessorInfo, bool withBody) {
			SyntaxNode[] statements = withBody ? new SyntaxNode[] { } : null;
			var autoEventStatements = statements;
			return CodeGenerator.Remover(autoEventStatements).WithAnnotations((ushort)SyntaxKind.RemoveKeyword, Annotations.NavLinkAnnotation(Assembly, removeAccessorInfo.Definition));
		}

		/// <summary>
		/// Produces a compilation unit with no usings or members whose only content is the
		/// comments, placed as leading trivia of the end-of-file token. Unlike AddComments, no
		/// entry is skipped here.
		/// </summary>
		public override SyntaxNode GetCompilationUnitWithComments(IEnumerable<string> comments) {
			var commentTrivias = new List<SyntaxTrivia>();
			foreach (var comment in comments) {
				commentTrivias.Add(SyntaxFactoryUtil.SingleLineCommentTrivia(comment));
				commentTrivias.Add(EOL);
			}

			var endOfFileToken = SyntaxFactory.Token(SyntaxKind.EndOfFileToken).WithLeadingTrivia(commentTrivias);
			return SyntaxFactory.CompilationUnit(default(SyntaxList<ExternAliasDirectiveSyntax>), default(SyntaxList<UsingDirectiveSyntax>), default(SyntaxList<AttributeListSyntax>), default(SyntaxList<MemberDeclarationSyntax>), endOfFileToken);
		}
		/// <summary>
		/// Only the Param and Return targets get a `param:` or `return:` specifier; every other
		/// target value yields a plain `[...]` list. Each attribute must be an AttributeSyntax.
		/// </summary>
		public override SyntaxNode AttributeList(IEnumerable<SyntaxNode> attributes, AttributeTarget target, bool withEOL) {
			var node = SyntaxFactory.AttributeList().AddAttributes(attributes.ToArray<AttributeSyntax>());
			switch (target) {
				case AttributeTarget.Param: node = node.WithTarget(SyntaxFactory.AttributeTargetSpecifier(SyntaxFactory.Token(SyntaxKind.ParamKeyword))); break;
				case AttributeTarget.Return: node = node.WithTarget(SyntaxFactory.AttributeTargetSpecifier(SyntaxFactory.Token(SyntaxKind.ReturnKeyword))); break;
			}
			if (withEOL) node = node.WithLeadingTrivia(EOL);
			return node;
		}

		/// <summary>
		/// Delegates have no members to add. For enums, the underlying type from CombineEnumMembers
		/// is added to the base list only when it is non-null, as in `enum E : byte`. Every other
		/// type goes through CombineMembers and CodeGenerator.
		/// </summary>
		public override SyntaxNode AddMembers(SyntaxNode typeSyntax, TypeDefinitionInfo typeDef) {
			if (typeSyntax is DelegateDeclarationSyntax) return typeSyntax;

			var enumDecl = typeSyntax as EnumDeclarationSyntax;
			if (enumDecl != null) {
				SyntaxNode underlyingType;
				var members = CombineEnumMembers<EnumMemberDeclarationSyntax>(typeDef, out underlyingType);
				if (underlyingType != null)
					enumDecl = enumDecl.AddBaseListTypes(SyntaxFactory.SimpleBaseType((TypeSyntax)underlyingType));
				return enumDecl.AddMembers(members.ToArray());
			}

			var types = CombineMembers<MemberDeclarationSyntax>(typeDef);
			return CodeGenerator.AddMembers(typeSyntax, types);
		}

		public override SyntaxNode AddMember(SyntaxNode typeSyntax, SyntaxNode member) {
			return CodeGenerator.AddMembers(typeSyntax, member);
		}

		/// <summary>
		/// Enum members, type parameters and accessors take the attribute list directly on the
		/// node. Every other declaration goes through CodeGenerator. The cast throws
		/// InvalidCastException if attributeList is not an AttributeListSyntax.
		/// </summary>
		public override SyntaxNode AddAttributes(SyntaxNode declaration, SyntaxNode attributeList) {
			var enumMemberDecl = declaration as EnumMemberDeclarationSyntax;
			if (enumMemberDecl != null) {
				return enumMemberDecl.AddAttributeLists((AttributeListSyntax)attributeList);
			}
			var typeParameter = declaration as TypeParameterSyntax;
			if (typeParameter != null) {
				return typeParameter.AddAttributeLists((AttributeListSyntax)attributeList);
			}
			var accessor = declaration as AccessorDeclarationSyntax;
			if (accessor != null) {
				return accessor.AddAttributeLists((AttributeListSyntax)attributeList);
			}
			return CodeGenerator.AddAttributes(declaration, attributeList);
		}

		/// <summary>
		/// Null input is passed through. The temp variables are handled last-first, after
		/// FilterOutFlowBreaks.
		/// </summary>
		public override SyntaxNode InlineTempVariables(SyntaxNode node, IEnumerable<SyntaxNode> tempVariables) {
			if (null == node || null == tempVariables) return node;

			// Each entry must be an expression statement holding an assignment, such as `t = a +
			// b`. The left side is replaced by the right side in the node. Any other shape, or a
			// null result from InlineTempVariable, aborts the whole operation with null.
			foreach (var variable in tempVariables.Reverse().FilterOutFlowBreaks()) {
				var tempVarStatement = variable as ExpressionStatementSyntax;
				if (null == tempVarStatement) return null;
				var tempVarStatementAssignmentExpression = tempVarStatement.Expression as AssignmentExpressionSyntax;
				if (null == tempVarStatementAssignmentExpression) return null;
				node = InlineTempVariable(node, tempVarStatementAssignmentExpression.Left, tempVarStatementAssignmentExpression.Right, tempVarStatementAssignmentExpression);
				if (null == node) return null;
			}
			return node;
		}

		/// <summary>
		/// Appends only when the then-branch is already a block. A single-statement branch, or
		/// arguments of the wrong kind, leave the input unchanged.
		/// </summary>
		public override SyntaxNode AddIfStatement(SyntaxNode ifElse, SyntaxNode trueNode) {
			var ifStatement = ifElse as IfStatementSyntax;
			if (null == ifStatement) return ifElse;
			var trueStatement = trueNode as StatementSyntax;
			if (null == trueStatement) return ifElse;
			var trueBlock = ifStatement.Statement as BlockSyntax;
			if (null == trueBlock) return ifElse;
			return ifStatement.ReplaceNode(trueBlock, trueBlock.AddStatements(trueStatement));
		}

		/// <summary>
		/// Requires an existing else clause whose statement is a block. Otherwise the if statement
		/// is handed back unchanged, so this never creates an else branch.
		/// </summary>
		public override SyntaxNode AddElseStatement(SyntaxNode ifElse, SyntaxNode falseNode) {
			var ifStatement = ifElse as IfStatementSyntax;
			if (null == ifStatement) return ifElse;
			var elseClause = ifStatement.Else;
			if (null == elseClause) return ifElse;
			var falseStatement = falseNode as StatementSyntax;
			if (null == falseStatement) return ifElse;
			var falseBlock = elseClause.Statement as BlockSyntax;
			if (null == falseBlock) return ifElse;
			return ifStatement.ReplaceNode(falseBlock, falseBlock.AddStatements(falseStatement));
		}

		/// <summary>
		/// After the extension's compression step, `i += 1` or `i -= 1` becomes `i++` or `i--`. The
		/// literal may be parenthesized, as in `i += (1)`, but it must be the int 1. So `i += 1L`,
		/// `i += 1.0` and `i += 2` keep their compound form.
		/// </summary>
		public override SyntaxNode CompressAssignment(SyntaxNode statement) {
			var exprStatement = statement as ExpressionStatementSyntax;
			if (null == exprStatement) return statement;
			var assignmentExpression = exprStatement.CompressAssignment();
			var expr = assignmentExpression.Expression as AssignmentExpressionSyntax;
			if (null == expr) return assignmentExpression;
			var kind = expr.Kind();
			if (kind != SyntaxKind.AddAssignmentExpression && kind != SyntaxKind.SubtractAssignmentExpression) return assignmentExpression;

			var literal = expr.Right.GetParensNestedExpression() as LiteralExpressionSyntax;
			if (null == literal) return assignmentExpression;
			var value = literal.Token.Value;
			if (!(value is int) || (int)value != 1) return assignmentExpression;

			return SyntaxFactory.ExpressionStatement(
				SyntaxFactory.PostfixUnaryExpression(kind == SyntaxKind.AddAssignmentExpression ? SyntaxKind.PostIncrementExpression : SyntaxKind.PostDecrementExpression, expr.Left)
			);
		}

		/// <summary>
		/// Emits `[assembly: X(...)]` with a trailing line break, so consecutive assembly
		/// attributes land on separate lines.
		/// </summary>
		public override SyntaxNode AssemblyAttributeList(IAttributeInfo info) {
			var attribute = Attribute(info);
			var attributeList = SyntaxFactory.AttributeList().WithTarget(SyntaxFactory.AttributeTargetSpecifier(SyntaxFactory.Token(SyntaxKind.AssemblyKeyword)))
				.AddAttributes((AttributeSyntax)attribute);
			return attributeList.WithTrailingTrivia(EOL);
		}

		/// <summary>
		/// True only for a call written as `base.Finalize()` with no arguments; the name match is
		/// exact and case-sensitive.
		/// </summary>
		bool IsBaseFinalizeCall(StatementSyntax statement) {
			var expressionStatement = statement as ExpressionStatementSyntax;
			if (null == expressionStatement) return false;
			var expression = expressionStatement.Expression as InvocationExpressionSyntax;
			if (null == expression) return false;
			var args = expression.ArgumentList;
			if (null != args && args.Arguments.Count > 0) return false;
			var memberAccess = expression.Expression as MemberAccessExpressionSyntax;
			if (null == memberAccess) return false;
			var memberId = memberAccess.Name;
			if (null == memberId || memberId.Identifier.Text != "Finalize") return false;
			return memberAccess.Expression is BaseExpressionSyntax;
		}

		/// <summary>
		/// Applies only to methods, properties, indexers and events, and only when interfaceName is
		/// a NameSyntax. Anything else is handed back untouched, and memberName is not read.
		/// </summary>
		protected override SyntaxNode AddExplicitInterfaceSpecifier(SyntaxNode member, SyntaxNode interfaceName, string memberName) {
			var explicitMemberInterface = interfaceName as NameSyntax;
			if (null == explicitMemberInterface) return member;
			var explicitInterfaceSpecifier = SyntaxFactory.ExplicitInterfaceSpecifier(explicitMemberInterface);
			var method = member as MethodDeclarationSyntax;
			if (method != null) return method.WithExplicitInterfaceSpecifier(explicitInterfaceSpecifier);
			var property = member as PropertyDeclarationSyntax;
			if (property != null) return property.WithExplicitInterfaceSpecifier(explicitInterfaceSpecifier);
			var indexer = member as IndexerDeclarationSyntax;
			if (indexer != null) return indexer.WithExplicitInterfaceSpecifier(explicitInterfaceSpecifier);
			var eventDecl = member as EventDeclarationSyntax;
			if (eventDecl != null) return eventDecl.WithExplicitInterfaceSpecifier(explicitInterfaceSpecifier);
			return member;
		}

		/// <summary>
		/// Matches `Finalize()` with no parameters whose first statement is a try with no catch
		/// clauses and a finally holding exactly `base.Finalize();`. That becomes `~TypeName() {
		/// ...try body... }`, so the try block alone becomes the destructor body. Any deviation
		/// keeps the method as it is.
		/// </summary>
		protected override SyntaxNode DestructorDefinitionIfNeeded(SyntaxNode method, TypeDefinitionInfo declaringType) {
			var methodDecl = method as MethodDeclarationSyntax;
			if (null == methodDecl || string.CompareOrdinal(methodDecl.Identifier.Text, "Finalize") != 0) return method;
			var parms = methodDecl.ParameterList;
			if (null == parms || parms.Parameters.Count != 0) return method;
			var body = methodDecl.Body;
			if (null == body || body.Statements.Count == 0) return method;
			var tryStatement = body.Statements.First() as TryStatementSyntax;
			if (null == tryStatement || tryStatement.Catches.Count != 0) return method;
			var finallyClause = tryStatement.Finally;
			if (null == finallyClause) return method;
			var block = finallyClause.Block;
			if (null == block || block.Statements.Count != 1) return method;
			var statement = block.Statements.First();
			if (!this.IsBaseFinalizeCall(statement)) return method;
			return SyntaxFactory.DestructorDeclaration(declaringType.Name).WithBody(tryStatement.Block);
		}

		/// <summary>
		/// Only methods are checked. A single pointer type, address-of (`&amp;x`) or dereference
		/// (`*p`) anywhere in the method is enough to add the unsafe modifier.
		/// </summary>
		protected override SyntaxNode MarkUnsafeIfNeeded(SyntaxNode node) {
			var method = node as MethodDeclarationSyntax;
			if (null == method) return node;
			var unsafeNode = method.DescendantNodes().FirstOrDefault(x => x.IsKind(SyntaxKind.PointerType) || x.IsKind(SyntaxKind.AddressOfExpression) || x.IsKind(SyntaxKind.PointerIndirectionExpression));
			if (null == unsafeNode) return method;
			return method.AddModifiers(SyntaxFactory.Token(SyntaxKind.UnsafeKeyword));
		}

		/// <summary>
		/// Interface members never get extern, even when the definition is marked extern.
		/// </summary>
		protected override SyntaxNode MarkExternIfNeed(SyntaxNode node, MethodDefinitionInfo definitionInfo) {
			var member = node as MethodDeclarationSyntax;
			if (null != member && definitionInfo.IsExtern && !definitionInfo.DeclaringType.IsInterface) {
				return member.AddModifiers(SyntaxFactory.Token(SyntaxKind.ExternKeyword));
			}
			return node;
		}

		/// <summary>
		/// The conversion rules for names such as keywords are left to the ToIdentifierToken
		/// extension.
		/// </summary>
		protected override SyntaxToken IdentifierToken(string name) {
			return name.ToIdentifierToken();
		}

		/// <summary>
		/// Only a node that is itself the Name of an attribute counts, and it is classified as a
		/// class name. For example, `Serializable` in `[Serializable]` navigates, but its arguments
		/// do not.
		/// </summary>
		protected override bool IsNavigableReference(SyntaxNodeOrToken node, SyntaxAnnotation annotation, out object category) {
			AttributeSyntax attribute;
			if (node.IsParentedBy(out attribute) && attribute.Name == node.AsNode()) {
				category = ClassificationTypeNames.ClassName;
				return true;
			}
			category = null;
			return false;
		}

		/// <summary>
		/// The XML text is attached by the node extension of the same name.
		/// </summary>
		protected override SyntaxNode AddDocumentationComment(SyntaxNode node, string xmlDocComment) {
			return node.AddDocumentationComment(xmlDocComment);
		}
	}
}
