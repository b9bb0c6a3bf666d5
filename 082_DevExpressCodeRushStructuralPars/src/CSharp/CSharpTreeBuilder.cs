using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>
	/// Builds the element model from a Roslyn C# syntax tree: the namespaces, namespace
	/// references, types and members here; statements, expressions and trivia (comments,
	/// regions) in the other parts of the class. Each element gets its range and name range in
	/// the document (1-based lines and offsets, shifted to where the parsed text starts).
	/// </summary>
	internal partial class CSharpTreeBuilder
	{
		readonly int _StartLine;
		readonly int _StartOffset;
		readonly RegionDirective _RegionRoot;
		readonly TextStringCollection _TextStrings;
		/// <summary>The root the compiler directives (#if, #define, #pragma ...) are added under, in the order of the text.</summary>
		internal CompilerDirective DirectiveRoot { get; set; }
		/// <summary>Where the syntax errors of the text are reported (the parser context's errors).</summary>
		internal ErrorList Errors { get; set; }
		/// <summary>Where each comment read is also listed (the parser context's comments).</summary>
		internal CommentCollection Comments { get; set; }
		SourceText _Text;
		// The elements that hold nodes (file, namespaces, types, bodies), for placing comments.
		readonly List<LanguageElement> _Containers = new List<LanguageElement>();

		public CSharpTreeBuilder(int startLine, int startOffset, RegionDirective regionRoot, TextStringCollection textStrings)
		{
			_StartLine = startLine < 1 ? 1 : startLine;
			_StartOffset = startOffset < 1 ? 1 : startOffset;
			_RegionRoot = regionRoot;
			_TextStrings = textStrings;
		}

		#region Ranges
		SourcePoint GetPoint(LinePosition position)
		{
			int line = position.Line + _StartLine;
			int offset = position.Character + 1;
			if (position.Line == 0)
				offset += _StartOffset - 1;
			return new SourcePoint(line, offset);
		}
		SourceRange GetRange(TextSpan span)
		{
			LinePositionSpan lines = _Text.Lines.GetLinePositionSpan(span);
			return new SourceRange(GetPoint(lines.Start), GetPoint(lines.End));
		}
		SourceRange GetRange(SyntaxNode node)
		{
			return GetRange(node.Span);
		}
		SourceRange GetRange(SyntaxToken token)
		{
			return GetRange(token.Span);
		}
		SourceRange GetRange(SyntaxNodeOrToken first, SyntaxNodeOrToken last)
		{
			return GetRange(TextSpan.FromBounds(first.Span.Start, last.Span.End));
		}
		T Ranged<T>(T element, SyntaxNode node) where T : LanguageElement
		{
			element.SetRange(GetRange(node));
			return element;
		}
		void SetBlock(LanguageElement element, SyntaxToken open, SyntaxToken close)
		{
			DelimiterCapableBlock block = element as DelimiterCapableBlock;
			if (block == null || open.IsMissing)
				return;
			block.SetBlockStart(GetRange(open));
			if (!close.IsMissing)
				block.SetBlockEnd(GetRange(close));
		}
		#endregion

		/// <summary>Builds a whole file's declarations into the context, then its comments and regions.</summary>
		public void BuildFile(LanguageElement context, CompilationUnitSyntax unit, SyntaxTree tree)
		{
			_Text = tree.GetText();
			if (context is SourceFile)
				context.SetRange(GetRange(unit.FullSpan));
			_Containers.Add(context);
			AddUsings(context, unit.Usings);
			AddAttributeLists(context, unit.AttributeLists, true);
			AddMembers(context, unit.Members);
			AddTrivia(unit);
			AddTokens();
			AddErrors(tree);
		}

		/// <summary>Reports the syntax errors of the tree, each at its start in the document.</summary>
		void AddErrors(SyntaxTree tree)
		{
			if (Errors == null)
				return;
			foreach (Diagnostic diagnostic in tree.GetDiagnostics())
			{
				if (diagnostic.Severity != DiagnosticSeverity.Error)
					continue;
				SourcePoint start = GetRange(diagnostic.Location.SourceSpan).Start;
				Errors.Add(new Error(start.Line, start.Offset, diagnostic.GetMessage()));
			}
		}

		/// <summary>Builds the statements of a fragment (read as top-level statements) into the context.</summary>
		public void BuildStatements(LanguageElement context, CompilationUnitSyntax unit)
		{
			_Text = unit.SyntaxTree.GetText();
			_Containers.Add(context);
			foreach (MemberDeclarationSyntax member in unit.Members)
			{
				GlobalStatementSyntax global = member as GlobalStatementSyntax;
				if (global != null)
					AddStatement(context, global.Statement);
				else
					AddMember(context, member);
			}
			AddTrivia(unit);
			AddTokens();
			AddErrors(unit.SyntaxTree);
		}

		#region Namespaces and namespace references
		void AddUsings(LanguageElement parent, SyntaxList<UsingDirectiveSyntax> usings)
		{
			foreach (UsingDirectiveSyntax directive in usings)
			{
				if (directive.Name == null)
					continue;
				NamespaceReference reference = new NamespaceReference(directive.Name.ToString());
				if (directive.Alias != null)
				{
					reference.AliasName = directive.Alias.Name.Identifier.ValueText;
					reference.AliasNameRange = GetRange(directive.Alias.Name);
				}
				reference.SetRange(GetRange(directive));
				reference.NameRange = GetRange(directive.Name);
				// Its expressions: an alias's name, then the name it stands for (or the namespace's name alone).
				if (directive.Alias != null)
					reference.AddDetailNode(BuildExpression(directive.Alias.Name));
				reference.AddDetailNode(BuildExpression(directive.Name));
				parent.AddNode(reference);
				// The file lists what it imports and the aliases it declares, which the resolver
				// reads to find the names the file uses.
				SourceFile file = parent as SourceFile ?? parent.FileNode;
				if (file == null)
					continue;
				if (directive.Alias != null)
					file.AliasList[reference.AliasName] = reference.Name;
				else if (!file.UsingList.Contains(reference.Name))
					file.UsingList.Add(reference.Name, reference.Name);
			}
		}

		void AddNamespace(LanguageElement parent, BaseNamespaceDeclarationSyntax syntax)
		{
			Namespace result = new Namespace(syntax.Name.ToString());
			result.NameRange = GetRange(syntax.Name);
			NamespaceDeclarationSyntax block = syntax as NamespaceDeclarationSyntax;
			if (block != null)
			{
				result.SetRange(GetRange(syntax));
				SetBlock(result, block.OpenBraceToken, block.CloseBraceToken);
				if (!block.OpenBraceToken.IsMissing && !block.CloseBraceToken.IsMissing)
					result.BlockCodeRange = GetRange(TextSpan.FromBounds(block.OpenBraceToken.Span.End, block.CloseBraceToken.SpanStart));
			}
			else
				// A file-scoped namespace holds the rest of the file.
				result.SetRange(GetRange(TextSpan.FromBounds(syntax.SpanStart, syntax.SyntaxTree.GetRoot().Span.End)));
			parent.AddNode(result);
			_Containers.Add(result);
			AddUsings(result, syntax.Usings);
			AddMembers(result, syntax.Members);
		}
		#endregion

		#region Types and members
		void AddMembers(LanguageElement parent, SyntaxList<MemberDeclarationSyntax> members)
		{
			foreach (MemberDeclarationSyntax member in members)
				AddMember(parent, member);
		}

		void AddMember(LanguageElement parent, MemberDeclarationSyntax member)
		{
			switch (member.Kind())
			{
				case SyntaxKind.NamespaceDeclaration:
				case SyntaxKind.FileScopedNamespaceDeclaration:
					AddNamespace(parent, (BaseNamespaceDeclarationSyntax)member);
					break;
				case SyntaxKind.ClassDeclaration:
				case SyntaxKind.RecordDeclaration:
					AddType(parent, new Class(), (TypeDeclarationSyntax)member);
					break;
				case SyntaxKind.StructDeclaration:
				case SyntaxKind.RecordStructDeclaration:
					AddType(parent, new Struct(), (TypeDeclarationSyntax)member);
					break;
				case SyntaxKind.InterfaceDeclaration:
					AddType(parent, new Interface(), (TypeDeclarationSyntax)member);
					break;
				case SyntaxKind.EnumDeclaration:
					AddEnum(parent, (EnumDeclarationSyntax)member);
					break;
				case SyntaxKind.DelegateDeclaration:
					AddDelegate(parent, (DelegateDeclarationSyntax)member);
					break;
				case SyntaxKind.MethodDeclaration:
				case SyntaxKind.ConstructorDeclaration:
				case SyntaxKind.DestructorDeclaration:
				case SyntaxKind.OperatorDeclaration:
				case SyntaxKind.ConversionOperatorDeclaration:
					AddMethod(parent, (BaseMethodDeclarationSyntax)member);
					break;
				case SyntaxKind.PropertyDeclaration:
				case SyntaxKind.IndexerDeclaration:
					AddProperty(parent, (BasePropertyDeclarationSyntax)member);
					break;
				case SyntaxKind.EventDeclaration:
					AddEvent(parent, (EventDeclarationSyntax)member);
					break;
				case SyntaxKind.FieldDeclaration:
				case SyntaxKind.EventFieldDeclaration:
					AddFields(parent, (BaseFieldDeclarationSyntax)member);
					break;
				case SyntaxKind.GlobalStatement:
					AddStatement(parent, ((GlobalStatementSyntax)member).Statement);
					break;
			}
		}

		/// <summary>Visibility, modifiers and attributes, common to types and members.</summary>
		void SetDeclaration(AccessSpecifiedElement element, MemberDeclarationSyntax syntax, SyntaxToken name)
		{
			element.SetRange(GetRange(syntax));
			if (name.RawKind != 0)
			{
				element.Name = name.ValueText;
				element.NameRange = GetRange(name);
			}
			SetModifiers(element, syntax.Modifiers);
			AddAttributeLists(element, syntax.AttributeLists, false);
			RecordTokens(element, syntax);
		}

		void SetModifiers(AccessSpecifiedElement element, SyntaxTokenList modifiers)
		{
			bool isPublic = false, isPrivate = false, isProtected = false, isInternal = false;
			TextSpan? visibility = null;
			foreach (SyntaxToken modifier in modifiers)
			{
				bool isVisibility = true;
				switch (modifier.Kind())
				{
					case SyntaxKind.PublicKeyword: isPublic = true; break;
					case SyntaxKind.PrivateKeyword: isPrivate = true; break;
					case SyntaxKind.ProtectedKeyword: isProtected = true; break;
					case SyntaxKind.InternalKeyword: isInternal = true; break;
					default:
						isVisibility = false;
						SetModifier(element, modifier.Kind());
						SetModifierRange(element, modifier);
						if (modifier.IsKind(SyntaxKind.UnsafeKeyword) && element is Method)
							((Method)element).UnsafeRange = GetRange(modifier.Span);
						if (modifier.IsKind(SyntaxKind.StaticKeyword) && element is Member)
							((Member)element).StaticRange = GetRange(modifier.Span);
						break;
				}
				if (isVisibility)
					visibility = visibility.HasValue ? TextSpan.FromBounds(visibility.Value.Start, modifier.Span.End) : modifier.Span;
			}
			if (!visibility.HasValue)
				return;
			MemberVisibility result = MemberVisibility.Private;
			if (isPublic)
				result = MemberVisibility.Public;
			else if (isProtected && isInternal)
				result = MemberVisibility.ProtectedInternal;
			else if (isProtected)
				result = MemberVisibility.Protected;
			else if (isInternal)
				result = MemberVisibility.Internal;
			else if (isPrivate)
				result = MemberVisibility.Private;
			element.SetVisibility(result);
			element.VisibilityRange = GetRange(visibility.Value);
		}

		static void SetModifier(AccessSpecifiedElement element, SyntaxKind kind)
		{
			switch (kind)
			{
				case SyntaxKind.StaticKeyword: element.IsStatic = true; break;
				case SyntaxKind.AbstractKeyword: element.IsAbstract = true; break;
				case SyntaxKind.VirtualKeyword: element.IsVirtual = true; break;
				case SyntaxKind.OverrideKeyword: element.IsOverride = true; break;
				case SyntaxKind.NewKeyword: element.IsNew = true; break;
				case SyntaxKind.SealedKeyword: element.IsSealed = true; break;
				case SyntaxKind.ExternKeyword: element.IsExtern = true; break;
				case SyntaxKind.PartialKeyword: element.IsPartial = true; break;
				case SyntaxKind.ReadOnlyKeyword: element.IsReadOnly = true; break;
				case SyntaxKind.UnsafeKeyword: element.IsUnsafe = true; break;
				case SyntaxKind.VolatileKeyword: element.IsVolatile = true; break;
				case SyntaxKind.ConstKeyword: element.IsConst = true; break;
				case SyntaxKind.AsyncKeyword:
					Method method = element as Method;
					if (method != null)
						method.IsAsynchronous = true;
					break;
			}
		}

		void AddType(LanguageElement parent, TypeDeclaration result, TypeDeclarationSyntax syntax)
		{
			SetDeclaration(result, syntax, syntax.Identifier);
			AddTypeParameters(result, syntax.TypeParameterList, syntax.ConstraintClauses);
			AddAncestors(result, syntax.BaseList);
			SetBlock(result, syntax.OpenBraceToken, syntax.CloseBraceToken);
			parent.AddNode(result);
			_Containers.Add(result);
			RecordDeclarationSyntax record = syntax as RecordDeclarationSyntax;
			if (record != null && record.ParameterList != null)
				foreach (ParameterSyntax parameter in record.ParameterList.Parameters)
				{
					// A record's positional parameters declare its properties.
					Property property = new Property(parameter.Identifier.ValueText);
					property.SetRange(GetRange(parameter));
					property.NameRange = GetRange(parameter.Identifier);
					if (parameter.Type != null)
						property.SetMemberTypeReference(BuildType(parameter.Type));
					property.SetVisibility(MemberVisibility.Public);
					property.IsAutoImplemented = true;
					result.AddNode(property);
				}
			AddMembers(result, syntax.Members);
		}

		void AddAncestors(TypeDeclaration result, BaseListSyntax baseList)
		{
			if (baseList == null)
				return;
			bool first = true;
			foreach (BaseTypeSyntax baseType in baseList.Types)
			{
				TypeReferenceExpression type = BuildType(baseType.Type);
				if (first)
					result.PrimaryAncestorType = type;
				else
					result.AddSecondaryAncestorType(type);
				first = false;
			}
		}

		void AddEnum(LanguageElement parent, EnumDeclarationSyntax syntax)
		{
			Enumeration result = new Enumeration();
			SetDeclaration(result, syntax, syntax.Identifier);
			if (syntax.BaseList != null && syntax.BaseList.Types.Count > 0)
				result.UnderlyingType = syntax.BaseList.Types[0].Type.ToString();
			SetBlock(result, syntax.OpenBraceToken, syntax.CloseBraceToken);
			parent.AddNode(result);
			_Containers.Add(result);
			foreach (EnumMemberDeclarationSyntax member in syntax.Members)
			{
				EnumElement element = new EnumElement(member.Identifier.ValueText);
				element.SetRange(GetRange(member));
				element.NameRange = GetRange(member.Identifier);
				AddAttributeLists(element, member.AttributeLists, false);
				if (member.EqualsValue != null)
					element.ValueExpression = BuildExpression(member.EqualsValue.Value);
				element.HasComma = member.GetLastToken().GetNextToken().IsKind(SyntaxKind.CommaToken);
				RecordTokens(element, member);
				result.AddNode(element);
			}
		}

		void AddDelegate(LanguageElement parent, DelegateDeclarationSyntax syntax)
		{
			DelegateDefinition result = new DelegateDefinition();
			SetDeclaration(result, syntax, syntax.Identifier);
			result.SetMemberTypeReference(BuildType(syntax.ReturnType));
			AddTypeParameters(result, syntax.TypeParameterList, syntax.ConstraintClauses);
			foreach (ParameterSyntax parameter in syntax.ParameterList.Parameters)
				result.AddParameter(BuildParameter(parameter));
			parent.AddNode(result);
		}

		void AddMethod(LanguageElement parent, BaseMethodDeclarationSyntax syntax)
		{
			Method result = new Method();
			SyntaxToken name = default(SyntaxToken);
			TypeSyntax returnType = null;
			switch (syntax.Kind())
			{
				case SyntaxKind.MethodDeclaration:
					MethodDeclarationSyntax method = (MethodDeclarationSyntax)syntax;
					name = method.Identifier;
					returnType = method.ReturnType;
					result.MethodType = IsVoid(returnType) ? MethodTypeEnum.Void : MethodTypeEnum.Function;
					if (method.ExplicitInterfaceSpecifier != null)
						result.SetNameQualifier(BuildType(method.ExplicitInterfaceSpecifier.Name));
					AddTypeParameters(result, method.TypeParameterList, method.ConstraintClauses);
					break;
				case SyntaxKind.ConstructorDeclaration:
					ConstructorDeclarationSyntax constructor = (ConstructorDeclarationSyntax)syntax;
					name = constructor.Identifier;
					result.MethodType = MethodTypeEnum.Constructor;
					if (constructor.Initializer != null)
						result.Initializer = BuildConstructorInitializer(constructor.Initializer);
					break;
				case SyntaxKind.DestructorDeclaration:
					name = ((DestructorDeclarationSyntax)syntax).Identifier;
					result.MethodType = MethodTypeEnum.Destructor;
					break;
				case SyntaxKind.OperatorDeclaration:
					OperatorDeclarationSyntax op = (OperatorDeclarationSyntax)syntax;
					returnType = op.ReturnType;
					result.MethodType = MethodTypeEnum.Operator;
					result.IsClassOperator = true;
					result.SetRange(GetRange(syntax));
					result.Name = "operator " + op.OperatorToken.Text;
					result.NameRange = GetRange(op.OperatorToken);
					break;
				case SyntaxKind.ConversionOperatorDeclaration:
					ConversionOperatorDeclarationSyntax conversion = (ConversionOperatorDeclarationSyntax)syntax;
					returnType = conversion.Type;
					result.MethodType = MethodTypeEnum.Conversion;
					result.IsClassOperator = true;
					result.IsImplicitCast = conversion.ImplicitOrExplicitKeyword.IsKind(SyntaxKind.ImplicitKeyword);
					result.IsExplicitCast = !result.IsImplicitCast;
					result.Name = conversion.ImplicitOrExplicitKeyword.Text;
					result.NameRange = GetRange(conversion.ImplicitOrExplicitKeyword);
					break;
			}
			SetDeclaration(result, syntax, name);
			if (returnType != null)
			{
				result.SetMemberTypeReference(BuildType(returnType));
				result.TypeRange = GetRange(returnType);
			}
			AddParameters(result, syntax.ParameterList);
			result.HasDelimitedBlock = syntax.Body != null || syntax.ExpressionBody != null;
			parent.AddNode(result);
			AddBody(result, syntax.Body, syntax.ExpressionBody, !IsVoid(returnType) && result.MethodType != MethodTypeEnum.Constructor);
		}

		/// <summary>: base(...) or : this(...): the called constructor is the first node, the arguments detail nodes.</summary>
		ConstructorInitializer BuildConstructorInitializer(ConstructorInitializerSyntax syntax)
		{
			ConstructorInitializer result = Ranged(new ConstructorInitializer(), syntax);
			bool isBase = syntax.IsKind(SyntaxKind.BaseConstructorInitializer);
			result.Target = isBase ? InitializerTarget.Base : InitializerTarget.This;
			result.NameRange = GetRange(syntax.ThisOrBaseKeyword);
			Expression target = isBase ? (Expression)new BaseReferenceExpression("base", GetRange(syntax.ThisOrBaseKeyword)) : new ThisReferenceExpression("this", GetRange(syntax.ThisOrBaseKeyword));
			result.AddNode(target);
			foreach (ArgumentSyntax argument in syntax.ArgumentList.Arguments)
				result.AddArgument(BuildArgument(argument));
			return result;
		}

		static bool IsVoid(TypeSyntax type)
		{
			PredefinedTypeSyntax predefined = type as PredefinedTypeSyntax;
			return type == null || (predefined != null && predefined.Keyword.IsKind(SyntaxKind.VoidKeyword));
		}

		/// <summary>
		/// The statements of a body become the element's nodes; an expression body (=> value) becomes
		/// a return of the value, or the one statement it stands for where nothing is returned.
		/// </summary>
		void AddBody(LanguageElement element, BlockSyntax body, ArrowExpressionClauseSyntax expressionBody, bool returnsValue)
		{
			_Containers.Add(element);
			if (body != null)
			{
				SetBlock(element, body.OpenBraceToken, body.CloseBraceToken);
				foreach (StatementSyntax statement in body.Statements)
					AddStatement(element, statement);
			}
			else if (expressionBody != null)
			{
				Statement statement = returnsValue ? new Return(BuildExpression(expressionBody.Expression)) : BuildExpressionStatement(expressionBody.Expression);
				statement.SetRange(GetRange(expressionBody));
				element.AddNode(statement);
			}
		}

		void AddProperty(LanguageElement parent, BasePropertyDeclarationSyntax syntax)
		{
			Property result = new Property();
			PropertyDeclarationSyntax property = syntax as PropertyDeclarationSyntax;
			IndexerDeclarationSyntax indexer = syntax as IndexerDeclarationSyntax;
			SetDeclaration(result, syntax, property != null ? property.Identifier : indexer.ThisKeyword);
			result.SetMemberTypeReference(BuildType(syntax.Type));
			result.TypeRange = GetRange(syntax.Type);
			if (syntax.ExplicitInterfaceSpecifier != null)
				result.SetNameQualifier(BuildType(syntax.ExplicitInterfaceSpecifier.Name));
			if (indexer != null)
				AddParameters(result, indexer.ParameterList);
			parent.AddNode(result);
			ArrowExpressionClauseSyntax expressionBody = property != null ? property.ExpressionBody : indexer.ExpressionBody;
			if (expressionBody != null)
			{
				Get getter = new Get();
				getter.SetRange(GetRange(expressionBody));
				result.AddNode(getter);
				AddBody(getter, null, expressionBody, true);
				return;
			}
			if (syntax.AccessorList == null)
				return;
			SetBlock(result, syntax.AccessorList.OpenBraceToken, syntax.AccessorList.CloseBraceToken);
			bool hasBodies = false;
			foreach (AccessorDeclarationSyntax accessor in syntax.AccessorList.Accessors)
			{
				Accessor element;
				if (accessor.IsKind(SyntaxKind.GetAccessorDeclaration))
					element = new Get();
				else if (accessor.IsKind(SyntaxKind.SetAccessorDeclaration) || accessor.IsKind(SyntaxKind.InitAccessorDeclaration))
					element = new Set();
				else
					continue;
				AddAccessor(result, element, accessor, accessor.IsKind(SyntaxKind.GetAccessorDeclaration));
				hasBodies |= accessor.Body != null || accessor.ExpressionBody != null;
			}
			result.IsAutoImplemented = !hasBodies && !result.IsAbstract && !result.IsExtern && !(parent is Interface);
			if (property != null && property.Initializer != null)
				result.Initializer = BuildExpression(property.Initializer.Value);
		}

		void AddAccessor(LanguageElement parent, Accessor element, AccessorDeclarationSyntax syntax, bool returnsValue)
		{
			element.SetRange(GetRange(syntax));
			element.NameRange = GetRange(syntax.Keyword);
			SetModifiers(element, syntax.Modifiers);
			AddAttributeLists(element, syntax.AttributeLists, false);
			// a setter's, adder's or remover's parameter, which C# declares without writing it: value, of the member's type
			if (!returnsValue && parent is Member member && member.MemberTypeReference != null)
			{
				Param value = new Param("value");
				value.SetMemberTypeReference((TypeReferenceExpression)member.MemberTypeReference.Clone());
				element.ImplicitVariable = value;
			}
			parent.AddNode(element);
			AddBody(element, syntax.Body, syntax.ExpressionBody, returnsValue);
		}

		void AddEvent(LanguageElement parent, EventDeclarationSyntax syntax)
		{
			Event result = new Event();
			SetDeclaration(result, syntax, syntax.Identifier);
			result.SetMemberTypeReference(BuildType(syntax.Type));
			result.TypeRange = GetRange(syntax.Type);
			if (syntax.ExplicitInterfaceSpecifier != null)
				result.SetNameQualifier(BuildType(syntax.ExplicitInterfaceSpecifier.Name));
			parent.AddNode(result);
			if (syntax.AccessorList == null)
				return;
			SetBlock(result, syntax.AccessorList.OpenBraceToken, syntax.AccessorList.CloseBraceToken);
			foreach (AccessorDeclarationSyntax accessor in syntax.AccessorList.Accessors)
			{
				if (accessor.IsKind(SyntaxKind.AddAccessorDeclaration))
					AddAccessor(result, new EventAdd(), accessor, false);
				else if (accessor.IsKind(SyntaxKind.RemoveAccessorDeclaration))
					AddAccessor(result, new EventRemove(), accessor, false);
			}
		}

		/// <summary>
		/// One element a declared name: a field (Variable, InitializedVariable or Const) or an
		/// event. The declarators of one declaration are linked in order.
		/// </summary>
		void AddFields(LanguageElement parent, BaseFieldDeclarationSyntax syntax)
		{
			bool isEvent = syntax is EventFieldDeclarationSyntax;
			bool isConst = syntax.Modifiers.Any(SyntaxKind.ConstKeyword);
			BaseVariable previous = null;
			foreach (VariableDeclaratorSyntax declarator in syntax.Declaration.Variables)
			{
				Member member;
				if (isEvent)
					member = new Event();
				else
					member = CreateVariable(declarator, isConst, false);
				SetDeclaration(member, syntax, declarator.Identifier);
				// Of several fields declared together, the first starts at the declaration, the others at their names;
				// the last ends where the declaration does, so the first to the last cover it whole.
				if (syntax.Declaration.Variables.Count > 1)
					member.SetRange(declarator == syntax.Declaration.Variables[0] ? GetRange(syntax.GetFirstToken(), declarator)
						: declarator == syntax.Declaration.Variables.Last() ? new SourceRange(GetRange(declarator).Start, GetRange(syntax).End) : GetRange(declarator));
				member.SetMemberTypeReference(BuildType(syntax.Declaration.Type));
				member.TypeRange = GetRange(syntax.Declaration.Type);
				parent.AddNode(member);
				previous = Link(previous, member as BaseVariable);
			}
		}

		/// <summary>A declared variable: initialized or not, const, or implicitly typed (var).</summary>
		BaseVariable CreateVariable(VariableDeclaratorSyntax declarator, bool isConst, bool isImplicit)
		{
			string name = declarator.Identifier.ValueText;
			if (declarator.Initializer == null)
				return new Variable(name);
			Expression value = BuildExpression(declarator.Initializer.Value);
			InitializedVariable result;
			if (isConst)
				result = new Const(null, name, value);
			else if (isImplicit)
				result = new ImplicitVariable(name, value);
			else
				result = new InitializedVariable(null, name, value);
			result.OperatorRange = GetRange(declarator.Initializer.EqualsToken);
			return result;
		}

		static BaseVariable Link(BaseVariable previous, BaseVariable variable)
		{
			if (previous != null && variable != null)
			{
				previous.SetNextVariable(variable);
				variable.SetPreviousVariable(previous);
			}
			return variable;
		}
		#endregion

		#region Parameters, type parameters and attributes
		void AddParameters(MemberWithParameters member, BaseParameterListSyntax list)
		{
			if (list == null)
				return;
			member.ParamOpenRange = GetRange(list.GetFirstToken());
			member.ParamCloseRange = GetRange(list.GetLastToken());
			foreach (ParameterSyntax parameter in list.Parameters)
				member.AddParameter(BuildParameter(parameter));
		}

		Param BuildParameter(ParameterSyntax syntax)
		{
			ArgumentDirection direction = ArgumentDirection.In;
			bool isExtension = false;
			foreach (SyntaxToken modifier in syntax.Modifiers)
			{
				if (modifier.IsKind(SyntaxKind.RefKeyword))
					direction = ArgumentDirection.Ref;
				else if (modifier.IsKind(SyntaxKind.OutKeyword))
					direction = ArgumentDirection.Out;
				else if (modifier.IsKind(SyntaxKind.ParamsKeyword))
					direction = ArgumentDirection.ParamArray;
				else if (modifier.IsKind(SyntaxKind.ThisKeyword))
					isExtension = true;
			}
			// A parameter without a type is an implicitly typed lambda's (x => ...).
			Param result = isExtension ? new ExtensionMethodParam() : syntax.Type == null ? new LambdaImplicitlyTypedParam() : new Param();
			result.Name = syntax.Identifier.ValueText;
			result.Direction = direction;
			result.SetRange(GetRange(syntax));
			result.NameRange = GetRange(syntax.Identifier);
			if (syntax.Type != null)
			{
				result.SetMemberTypeReference(BuildType(syntax.Type));
				result.TypeRange = GetRange(syntax.Type);
			}
			AddAttributeLists(result, syntax.AttributeLists, false);
			if (syntax.Default != null)
			{
				result.DefaultValueExpression = BuildExpression(syntax.Default.Value);
			}
			return result;
		}

		void AddTypeParameters(AccessSpecifiedElement element, TypeParameterListSyntax list, SyntaxList<TypeParameterConstraintClauseSyntax> clauses)
		{
			if (list == null)
				return;
			foreach (TypeParameterSyntax syntax in list.Parameters)
			{
				TypeParameterDirection direction = TypeParameterDirection.None;
				if (syntax.VarianceKeyword.IsKind(SyntaxKind.InKeyword))
					direction = TypeParameterDirection.In;
				else if (syntax.VarianceKeyword.IsKind(SyntaxKind.OutKeyword))
					direction = TypeParameterDirection.Out;
				TypeParameter parameter = new TypeParameter(syntax.Identifier.ValueText, direction);
				parameter.SetRange(GetRange(syntax));
				parameter.NameRange = GetRange(syntax.Identifier);
				element.AddTypeParameter(parameter);
				foreach (TypeParameterConstraintClauseSyntax clause in clauses)
					if (clause.Name.Identifier.ValueText == parameter.Name)
						foreach (TypeParameterConstraintSyntax constraint in clause.Constraints)
						{
							TypeParameterConstraint result = BuildConstraint(constraint);
							if (result != null)
								parameter.AddConstraint(result);
						}
			}
			element.GenericModifier.SetRange(GetRange(list));
		}

		TypeParameterConstraint BuildConstraint(TypeParameterConstraintSyntax syntax)
		{
			SourceRange range = GetRange(syntax);
			switch (syntax.Kind())
			{
				case SyntaxKind.ClassConstraint:
					return new ClassTypeParameterConstraint("class", range);
				case SyntaxKind.StructConstraint:
					return new StructTypeParameterConstraint("struct", range);
				case SyntaxKind.ConstructorConstraint:
					return new NewTypeParameterConstraint("new()", range);
				case SyntaxKind.TypeConstraint:
					NamedTypeParameterConstraint named = new NamedTypeParameterConstraint(BuildType(((TypeConstraintSyntax)syntax).Type));
					named.SetRange(range);
					return named;
			}
			return null;
		}

		/// <summary>
		/// Attribute sections. A declaration holds its sections as detail nodes; the sections of
		/// a file ([assembly: ...]) stand alone among the file's nodes.
		/// </summary>
		void AddAttributeLists(LanguageElement element, SyntaxList<AttributeListSyntax> lists, bool standAlone)
		{
			foreach (AttributeListSyntax list in lists)
			{
				AttributeSection section = new AttributeSection();
				section.SetRange(GetRange(list));
				if (list.Target != null)
					section.TargetType = GetTargetType(list.Target.Identifier.ValueText);
				foreach (AttributeSyntax syntax in list.Attributes)
				{
					Attribute attribute = new Attribute(syntax.Name.ToString());
					attribute.SetRange(GetRange(syntax));
					attribute.NameRange = GetRange(syntax.Name);
					if (syntax.ArgumentList != null)
						foreach (AttributeArgumentSyntax argument in syntax.ArgumentList.Arguments)
						{
							Expression value = BuildExpression(argument.Expression);
							if (argument.NameEquals != null)
							{
								ElementReferenceExpression target = new ElementReferenceExpression(argument.NameEquals.Name.Identifier.ValueText, GetRange(argument.NameEquals.Name));
								target.NameRange = target.Range;
								value = Ranged(new AttributeVariableInitializer(target, value), argument);
							}
							attribute.AddArgument(value);
						}
					section.AddAttribute(attribute);
				}
				if (standAlone)
					element.AddNode(section);
				else
				{
					CodeElement code = element as CodeElement;
					if (code != null)
						code.AddAttributeSection(section);
				}
			}
		}

		static AttributeTargetType GetTargetType(string target)
		{
			switch (target)
			{
				case "assembly": return AttributeTargetType.Assembly;
				case "module": return AttributeTargetType.Module;
				case "type": return AttributeTargetType.Type;
				case "method": return AttributeTargetType.Method;
				case "field": return AttributeTargetType.Field;
				case "property": return AttributeTargetType.Property;
				case "event": return AttributeTargetType.Event;
				case "param": return AttributeTargetType.Param;
				case "return": return AttributeTargetType.Return;
			}
			return AttributeTargetType.None;
		}
		#endregion
	}
}
