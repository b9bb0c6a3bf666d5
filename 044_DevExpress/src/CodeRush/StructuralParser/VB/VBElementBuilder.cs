using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>
	/// Builds the element model from a Visual Basic syntax tree of Roslyn: the file's options,
	/// imports, namespaces, types, members with their parameters and attributes, the statements
	/// and expressions of the bodies, the comments beside them, the regions and the other compiler
	/// directives. Each element gets the range of its syntax (lines and offsets counted from 1,
	/// shifted to where the text starts in its document) and its name's range.
	/// </summary>
	partial class VBElementBuilder
	{
		readonly int _StartLine;
		readonly int _StartOffset;
		SourceText _Text;

		public VBElementBuilder(int startLine, int startOffset)
		{
			_StartLine = startLine;
			_StartOffset = startOffset;
		}

		/// <summary>The root the regions go under; the file's region root where none is given.</summary>
		public LanguageElement RegionContext { get; set; }
		/// <summary>The root the compiler directives other than regions go under, in the order of the text; none are kept where it is null.</summary>
		public LanguageElement DirectiveRoot { get; set; }
		/// <summary>Where the string literals go (the file's strings), or null.</summary>
		public TextStringCollection TextStrings { get; set; }
		/// <summary>Where the syntax errors of the text are reported (the parser context's errors), or null.</summary>
		public ErrorList Errors { get; set; }
		/// <summary>Where each comment read is also listed (the parser context's comments), or null.</summary>
		public CommentCollection Comments { get; set; }

		#region Ranges
		SourcePoint GetPoint(int position)
		{
			LinePosition point = _Text.Lines.GetLinePosition(position);
			int offset = point.Character + 1;
			if (point.Line == 0)
				offset += _StartOffset - 1;
			return new SourcePoint(point.Line + _StartLine, offset);
		}
		SourceRange GetRange(TextSpan span)
		{
			return new SourceRange(GetPoint(span.Start), GetPoint(span.End));
		}
		SourceRange GetRange(SyntaxNode node)
		{
			return GetRange(node.Span);
		}
		SourceRange GetRange(SyntaxToken token)
		{
			return GetRange(token.Span);
		}
		T Located<T>(T element, SyntaxNode node) where T : LanguageElement
		{
			if (element != null && node != null)
				element.SetRange(GetRange(node));
			return element;
		}
		#endregion

		/// <summary>Reports the syntax errors of the tree, each at its start in the document.</summary>
		void AddErrors(SyntaxTree tree)
		{
			if (Errors == null)
				return;
			foreach (Diagnostic diagnostic in tree.GetDiagnostics())
			{
				if (diagnostic.Severity != DiagnosticSeverity.Error)
					continue;
				SourcePoint start = GetPoint(diagnostic.Location.SourceSpan.Start);
				Errors.Add(new Error(start.Line, start.Offset, diagnostic.GetMessage()));
			}
		}

		#region File, imports, namespaces
		public void BuildCompilationUnit(LanguageElement target, CompilationUnitSyntax root, SourceFile file)
		{
			_Text = root.SyntaxTree.GetText();
			AddErrors(root.SyntaxTree);
			if (target is SourceFile)
				target.SetRange(GetRange(root.FullSpan));
			ProjectElement project = file == null ? null : file.Project as ProjectElement;
			if (file != null)
			{
				file.OptionExplicit = project != null ? project.OptionExplicit : OptionExplicit.On;
				file.OptionInfer = project != null ? project.OptionInfer : OptionInfer.On;
			}
			foreach (OptionStatementSyntax option in root.Options)
			{
				OptionStatement statement = BuildOption(option);
				AddWithComments(target, option, statement);
				if (file != null && statement.Type == OptionType.Explicit)
					file.OptionExplicit = statement.State == OptionState.Off ? OptionExplicit.Off : OptionExplicit.On;
				else if (file != null && statement.Type == OptionType.Infer)
					file.OptionInfer = statement.State == OptionState.Off ? OptionInfer.Off : OptionInfer.On;
			}
			foreach (ImportsStatementSyntax imports in root.Imports)
			{
				AddComments(target, imports.GetLeadingTrivia());
				foreach (ImportsClauseSyntax clause in imports.ImportsClauses)
				{
					NamespaceReference reference = BuildImport(imports, clause);
					target.AddNode(reference);
					// The file lists what it imports and the aliases it declares, which the resolver reads to find the names the file uses.
					if (file != null && reference.IsAlias)
						file.AliasList[reference.AliasName] = reference.Name;
					else if (file != null && !file.UsingList.Contains(reference.Name))
						file.UsingList.Add(reference.Name, reference.Name);
				}
			}
			foreach (AttributesStatementSyntax attributes in root.Attributes)
				foreach (AttributeListSyntax list in attributes.AttributeLists)
					AddWithComments(target, attributes, BuildAttributeSection(list));
			AddMembers(target, root.Members);
			AddComments(target, root.EndOfFileToken.LeadingTrivia);
			BuildRegions(root, file);
			BuildDirectives(root);
		}
		OptionStatement BuildOption(OptionStatementSyntax option)
		{
			OptionType type = OptionType.Explicit;
			switch (option.NameKeyword.Kind())
			{
				case SyntaxKind.StrictKeyword: type = OptionType.Strict; break;
				case SyntaxKind.CompareKeyword: type = OptionType.Compare; break;
				case SyntaxKind.InferKeyword: type = OptionType.Infer; break;
			}
			OptionState state = OptionState.On;
			switch (option.ValueKeyword.Kind())
			{
				case SyntaxKind.OffKeyword: state = OptionState.Off; break;
				case SyntaxKind.BinaryKeyword: state = OptionState.Binary; break;
				case SyntaxKind.TextKeyword: state = OptionState.Text; break;
			}
			return Located(new OptionStatement(type, state), option);
		}
		NamespaceReference BuildImport(ImportsStatementSyntax imports, ImportsClauseSyntax clause)
		{
			NamespaceReference result;
			SimpleImportsClauseSyntax simple = clause as SimpleImportsClauseSyntax;
			if (simple == null)
				result = new NamespaceReference(clause.ToString());
			else if (simple.Alias != null)
			{
				result = new NamespaceReference(simple.Alias.Identifier.ValueText, simple.Name.ToString());
				result.AliasNameRange = GetRange(simple.Alias.Identifier);
				result.AddDetailNode(Located(new ElementReferenceExpression(simple.Alias.Identifier.ValueText), simple.Alias));
				result.AddDetailNode(BuildExpression(simple.Name));
			}
			else
			{
				result = new NamespaceReference(simple.Name.ToString());
				result.AddDetailNode(BuildExpression(simple.Name));
			}
			result.SetRange(imports.ImportsClauses.Count == 1 ? GetRange(imports) : GetRange(clause));
			result.NameRange = GetRange(simple != null ? (SyntaxNode)simple.Name : clause);
			return result;
		}
		void AddMembers(LanguageElement parent, SyntaxList<StatementSyntax> members)
		{
			foreach (StatementSyntax member in members)
				AddWithComments(parent, member, BuildMember(member));
		}
		LanguageElement BuildMember(StatementSyntax member)
		{
			NamespaceBlockSyntax ns = member as NamespaceBlockSyntax;
			if (ns != null)
			{
				Namespace result = new Namespace(ns.NamespaceStatement.Name.ToString());
				result.SetRange(GetRange(ns));
				result.NameRange = GetRange(ns.NamespaceStatement.Name);
				AddMembers(result, ns.Members);
				AddComments(result, ns.EndNamespaceStatement.GetLeadingTrivia());
				return result;
			}
			TypeBlockSyntax type = member as TypeBlockSyntax;
			if (type != null)
				return BuildType(type);
			EnumBlockSyntax enumBlock = member as EnumBlockSyntax;
			if (enumBlock != null)
				return BuildEnum(enumBlock);
			DelegateStatementSyntax del = member as DelegateStatementSyntax;
			if (del != null)
				return BuildDelegate(del);
			return BuildTypeMember(member);
		}
		#endregion

		#region Types
		TypeDeclaration BuildType(TypeBlockSyntax block)
		{
			TypeStatementSyntax statement = block.BlockStatement;
			TypeDeclaration result;
			switch (block.Kind())
			{
				case SyntaxKind.ModuleBlock: result = new Module(); break;
				case SyntaxKind.StructureBlock: result = new Struct(); break;
				case SyntaxKind.InterfaceBlock: result = new Interface(); break;
				default: result = new Class(); break;
			}
			SetDeclaration(result, statement.Identifier, block, statement.AttributeLists, statement.Modifiers);
			AddTypeParameters(result, statement.TypeParameterList);
			foreach (InheritsStatementSyntax inherits in block.Inherits)
				foreach (TypeSyntax ancestor in inherits.Types)
				{
					if (result is Class && result.PrimaryAncestorType == null)
						result.PrimaryAncestorType = BuildType(ancestor);
					else
						result.AddSecondaryAncestorType(BuildType(ancestor));
				}
			foreach (ImplementsStatementSyntax implements in block.Implements)
				foreach (TypeSyntax ancestor in implements.Types)
					result.AddSecondaryAncestorType(BuildType(ancestor));
			result.SetBlockStart(GetRange(statement));
			result.SetBlockEnd(GetRange(block.EndBlockStatement));
			StatementSyntax header = block.Implements.Count > 0 ? (StatementSyntax)block.Implements[block.Implements.Count - 1] : block.Inherits.Count > 0 ? block.Inherits[block.Inherits.Count - 1] : null;
			if (header != null)
				result.BlockCodeRange = new SourceRange(GetRange(header).End, result.BlockEnd.Start);
			AddComments(result, statement.GetTrailingTrivia());
			AddMembers(result, block.Members);
			AddComments(result, block.EndBlockStatement.GetLeadingTrivia());
			return result;
		}
		Enumeration BuildEnum(EnumBlockSyntax block)
		{
			EnumStatementSyntax statement = block.EnumStatement;
			Enumeration result = new Enumeration();
			SetDeclaration(result, statement.Identifier, block, statement.AttributeLists, statement.Modifiers);
			SimpleAsClauseSyntax underlying = statement.UnderlyingType as SimpleAsClauseSyntax;
			if (underlying != null)
				result.UnderlyingType = underlying.Type.ToString();
			foreach (StatementSyntax member in block.Members)
			{
				EnumMemberDeclarationSyntax enumMember = member as EnumMemberDeclarationSyntax;
				if (enumMember == null)
					continue;
				EnumElement element = enumMember.Initializer == null ? new EnumElement(enumMember.Identifier.ValueText)
					: new EnumElement(enumMember.Identifier.ValueText, BuildExpression(enumMember.Initializer.Value));
				element.SetRange(GetRange(enumMember));
				element.NameRange = GetRange(enumMember.Identifier);
				AddAttributes(element, enumMember.AttributeLists);
				AddWithComments(result, enumMember, element);
			}
			AddComments(result, block.EndEnumStatement.GetLeadingTrivia());
			return result;
		}
		DelegateDefinition BuildDelegate(DelegateStatementSyntax statement)
		{
			DelegateDefinition result = new DelegateDefinition();
			SetDeclaration(result, statement.Identifier, statement, statement.AttributeLists, statement.Modifiers);
			AddTypeParameters(result, statement.TypeParameterList);
			if (statement.AsClause != null)
				result.SetMemberTypeReference(BuildType(statement.AsClause.Type));
			foreach (Param parameter in BuildParameters(statement.ParameterList))
				result.AddParameter(parameter);
			return result;
		}
		void AddTypeParameters(AccessSpecifiedElement element, TypeParameterListSyntax list)
		{
			if (list == null)
				return;
			foreach (TypeParameterSyntax parameter in list.Parameters)
			{
				TypeParameter result = new TypeParameter(parameter.Identifier.ValueText);
				result.SetRange(GetRange(parameter));
				result.NameRange = GetRange(parameter.Identifier);
				if (parameter.VarianceKeyword.IsKind(SyntaxKind.InKeyword))
					result.Direction = TypeParameterDirection.In;
				else if (parameter.VarianceKeyword.IsKind(SyntaxKind.OutKeyword))
					result.Direction = TypeParameterDirection.Out;
				TypeParameterSingleConstraintClauseSyntax single = parameter.TypeParameterConstraintClause as TypeParameterSingleConstraintClauseSyntax;
				TypeParameterMultipleConstraintClauseSyntax multiple = parameter.TypeParameterConstraintClause as TypeParameterMultipleConstraintClauseSyntax;
				if (single != null)
					result.AddConstraint(BuildConstraint(single.Constraint));
				else if (multiple != null)
					foreach (ConstraintSyntax constraint in multiple.Constraints)
						result.AddConstraint(BuildConstraint(constraint));
				element.AddTypeParameter(result);
			}
			if (element.GenericModifier != null)
				element.GenericModifier.SetRange(GetRange(list));
		}
		TypeParameterConstraint BuildConstraint(ConstraintSyntax constraint)
		{
			TypeConstraintSyntax type = constraint as TypeConstraintSyntax;
			if (type != null)
				return Located(new NamedTypeParameterConstraint(BuildType(type.Type)), constraint);
			string keyword = constraint.ToString();
			if (constraint.IsKind(SyntaxKind.NewConstraint))
				return new NewTypeParameterConstraint(keyword, GetRange(constraint));
			if (constraint.IsKind(SyntaxKind.StructureConstraint))
				return new StructTypeParameterConstraint(keyword, GetRange(constraint));
			return new ClassTypeParameterConstraint(keyword, GetRange(constraint));
		}
		/// <summary>Name, ranges, attributes and modifiers of a declaration.</summary>
		void SetDeclaration(AccessSpecifiedElement element, SyntaxToken identifier, SyntaxNode node, SyntaxList<AttributeListSyntax> attributes, SyntaxTokenList modifiers)
		{
			element.Name = identifier.ValueText;
			element.SetRange(GetRange(node));
			element.NameRange = GetRange(identifier);
			AddAttributes(element, attributes);
			SetModifiers(element, modifiers);
		}
		void SetModifiers(AccessSpecifiedElement element, SyntaxTokenList modifiers)
		{
			bool isProtected = false, isFriend = false;
			foreach (SyntaxToken modifier in modifiers)
			{
				switch (modifier.Kind())
				{
					case SyntaxKind.PublicKeyword: element.SetVisibility(MemberVisibility.Public); break;
					case SyntaxKind.PrivateKeyword: element.SetVisibility(MemberVisibility.Private); break;
					case SyntaxKind.ProtectedKeyword: isProtected = true; break;
					case SyntaxKind.FriendKeyword: isFriend = true; break;
					case SyntaxKind.SharedKeyword:
						element.IsStatic = true;
						if (element is Member)
							((Member)element).StaticRange = GetRange(modifier);
						break;
					case SyntaxKind.MustInheritKeyword:
					case SyntaxKind.MustOverrideKeyword: element.IsAbstract = true; break;
					case SyntaxKind.OverridableKeyword: element.IsVirtual = true; break;
					case SyntaxKind.OverridesKeyword: element.IsOverride = true; break;
					case SyntaxKind.ShadowsKeyword: element.IsNew = true; break;
					case SyntaxKind.NotInheritableKeyword:
					case SyntaxKind.NotOverridableKeyword: element.IsSealed = true; break;
					case SyntaxKind.PartialKeyword: element.IsPartial = true; break;
					case SyntaxKind.ReadOnlyKeyword: element.IsReadOnly = true; break;
					case SyntaxKind.WithEventsKeyword: element.IsWithEvents = true; break;
					case SyntaxKind.ConstKeyword: element.IsConst = true; break;
					case SyntaxKind.IteratorKeyword: element.IsIterator = true; break;
				}
				if (modifier.Kind() == SyntaxKind.PublicKeyword || modifier.Kind() == SyntaxKind.PrivateKeyword
					|| modifier.Kind() == SyntaxKind.ProtectedKeyword || modifier.Kind() == SyntaxKind.FriendKeyword)
					element.VisibilityRange = element.VisibilityRange.IsEmpty ? GetRange(modifier)
						: new SourceRange(element.VisibilityRange.Start, GetRange(modifier).End);
				SetModifierRange(element, modifier);
			}
			if (isProtected && isFriend)
				element.SetVisibility(MemberVisibility.ProtectedInternal);
			else if (isProtected)
				element.SetVisibility(MemberVisibility.Protected);
			else if (isFriend)
				element.SetVisibility(MemberVisibility.Internal);
		}
		#endregion

		#region Attributes
		void AddAttributes(CodeElement element, SyntaxList<AttributeListSyntax> lists)
		{
			foreach (AttributeListSyntax list in lists)
				element.AddAttributeSection(BuildAttributeSection(list));
		}
		AttributeSection BuildAttributeSection(AttributeListSyntax list)
		{
			AttributeSection result = Located(new AttributeSection(), list);
			foreach (AttributeSyntax attribute in list.Attributes)
			{
				Attribute element = new Attribute(attribute.Name.ToString());
				element.SetRange(GetRange(attribute));
				element.NameRange = GetRange(attribute.Name);
				if (attribute.Target != null)
					result.TargetType = GetTargetType(attribute.Target.AttributeModifier);
				foreach (Expression argument in BuildArguments(attribute.ArgumentList))
					element.AddArgument(argument);
				result.AddAttribute(element);
			}
			return result;
		}
		static AttributeTargetType GetTargetType(SyntaxToken target)
		{
			return target.Kind() == SyntaxKind.AssemblyKeyword ? AttributeTargetType.Assembly : AttributeTargetType.Module;
		}
		#endregion

		#region Members
		LanguageElement BuildTypeMember(StatementSyntax member)
		{
			MethodBlockBaseSyntax methodBlock = member as MethodBlockBaseSyntax;
			if (methodBlock != null && !(member is AccessorBlockSyntax))
				return BuildMethod(methodBlock.BlockStatement, methodBlock);
			MethodBaseSyntax methodStatement = member as MethodBaseSyntax;
			if (methodStatement is MethodStatementSyntax || methodStatement is SubNewStatementSyntax
				|| methodStatement is OperatorStatementSyntax || methodStatement is DeclareStatementSyntax)
				return BuildMethod(methodStatement, null);
			PropertyBlockSyntax propertyBlock = member as PropertyBlockSyntax;
			if (propertyBlock != null)
				return BuildProperty(propertyBlock.PropertyStatement, propertyBlock);
			PropertyStatementSyntax property = member as PropertyStatementSyntax;
			if (property != null)
				return BuildProperty(property, null);
			EventBlockSyntax eventBlock = member as EventBlockSyntax;
			if (eventBlock != null)
				return BuildEvent(eventBlock.EventStatement, eventBlock);
			EventStatementSyntax eventStatement = member as EventStatementSyntax;
			if (eventStatement != null)
				return BuildEvent(eventStatement, null);
			FieldDeclarationSyntax field = member as FieldDeclarationSyntax;
			if (field != null)
				return BuildVariables(field, field.Declarators, field.Modifiers, field.AttributeLists);
			// A statement where a member should stand (text with errors): kept as a statement.
			return BuildStatement(member);
		}
		Method BuildMethod(MethodBaseSyntax statement, MethodBlockBaseSyntax block)
		{
			Method result = new Method();
			SyntaxNode whole = block != null ? (SyntaxNode)block : statement;
			SyntaxToken identifier = default(SyntaxToken);
			AsClauseSyntax asClause = null;
			MethodStatementSyntax method = statement as MethodStatementSyntax;
			SubNewStatementSyntax constructor = statement as SubNewStatementSyntax;
			OperatorStatementSyntax op = statement as OperatorStatementSyntax;
			DeclareStatementSyntax declare = statement as DeclareStatementSyntax;
			if (method != null)
			{
				identifier = method.Identifier;
				asClause = method.AsClause;
				result.MethodType = method.Kind() == SyntaxKind.FunctionStatement ? MethodTypeEnum.Function : MethodTypeEnum.Void;
				result.IsAsynchronous = method.Modifiers.Any(SyntaxKind.AsyncKeyword);
				result.MethodKeyWordRange = GetRange(method.SubOrFunctionKeyword);
				AddTypeParameters(result, method.TypeParameterList);
				if (method.HandlesClause != null)
					foreach (HandlesClauseItemSyntax item in method.HandlesClause.Events)
						result.HandlesExpressions.Add(Located(new ElementReferenceExpression(item.ToString()), item));
				AddImplements(result, method.ImplementsClause);
			}
			else if (constructor != null)
			{
				identifier = constructor.NewKeyword;
				result.MethodType = MethodTypeEnum.Constructor;
			}
			else if (op != null)
			{
				identifier = op.OperatorToken;
				asClause = op.AsClause;
				result.MethodType = MethodTypeEnum.Function;
				result.IsClassOperator = true;
				result.IsImplicitCast = op.Modifiers.Any(SyntaxKind.WideningKeyword);
				result.IsExplicitCast = op.Modifiers.Any(SyntaxKind.NarrowingKeyword);
			}
			else if (declare != null)
			{
				identifier = declare.Identifier;
				asClause = declare.AsClause;
				result.MethodType = declare.Kind() == SyntaxKind.DeclareFunctionStatement ? MethodTypeEnum.Function : MethodTypeEnum.Void;
				result.IsExtern = true;
				result.Lib = declare.LibraryName.Token.ValueText;
				if (declare.AliasName != null)
					result.Alias = declare.AliasName.Token.ValueText;
				if (!declare.CharsetKeyword.IsKind(SyntaxKind.None))
					result.CharsetModifier = declare.CharsetKeyword.ValueText;
			}
			SetDeclaration(result, identifier, whole, statement.AttributeLists, statement.Modifiers);
			result.HasDelimitedBlock = block != null;
			if (constructor != null)
				result.Name = "New";
			SetReturnType(result, asClause);
			if (asClause != null)
				result.AsRange = GetRange(asClause);
			AddParameters(result, statement.ParameterList, SourceModelUtils.HasAttribute(result, "Extension"));
			if (block != null)
			{
				result.SetBlockStart(GetRange(statement));
				result.SetBlockEnd(GetRange(block.EndBlockStatement));
				AddComments(result, statement.GetTrailingTrivia());
				AddStatements(result, block.Statements);
				AddComments(result, block.EndBlockStatement.GetLeadingTrivia());
			}
			return result;
		}
		void SetReturnType(Member member, AsClauseSyntax asClause)
		{
			TypeSyntax type = GetAsType(asClause);
			if (type == null)
				return;
			member.SetMemberTypeReference(BuildType(type));
			member.TypeRange = GetRange(type);
		}
		static TypeSyntax GetAsType(AsClauseSyntax asClause)
		{
			SimpleAsClauseSyntax simple = asClause as SimpleAsClauseSyntax;
			if (simple != null)
				return simple.Type;
			AsNewClauseSyntax asNew = asClause as AsNewClauseSyntax;
			ObjectCreationExpressionSyntax creation = asNew == null ? null : asNew.NewExpression as ObjectCreationExpressionSyntax;
			return creation == null ? null : creation.Type;
		}
		void AddImplements(Member member, ImplementsClauseSyntax clause)
		{
			if (clause == null)
				return;
			foreach (QualifiedNameSyntax name in clause.InterfaceMembers)
				member.AddImplementsExpression(BuildExpression(name));
		}
		void AddParameters(MemberWithParameters member, ParameterListSyntax list, bool extension = false)
		{
			if (list == null)
				return;
			member.ParamOpenRange = GetRange(list.OpenParenToken);
			member.ParamCloseRange = GetRange(list.CloseParenToken);
			foreach (Param parameter in BuildParameters(list, extension))
				member.Parameters.Add(parameter);
		}
		/// <summary>The parameters; the first one of an extension method (an Extension attribute) is the one it extends.</summary>
		List<Param> BuildParameters(ParameterListSyntax list, bool extension = false)
		{
			List<Param> result = new List<Param>();
			if (list == null)
				return result;
			foreach (ParameterSyntax parameter in list.Parameters)
			{
				// Roslyn stands a parameter it misses in text with errors: no element of the model.
				if (parameter.Identifier.Identifier.IsMissing)
					continue;
				Param param = extension && result.Count == 0 ? new ExtensionMethodParam() : new Param();
				param.Name = parameter.Identifier.Identifier.ValueText;
				param.SetRange(GetRange(parameter));
				param.NameRange = GetRange(parameter.Identifier.Identifier);
				if (parameter.AsClause != null)
				{
					param.SetMemberTypeReference(parameter.Identifier.ArrayRankSpecifiers.Count > 0 ? new TypeReferenceExpression(BuildType(parameter.AsClause.Type), parameter.Identifier.ArrayRankSpecifiers[0].Rank) : BuildType(parameter.AsClause.Type));
					param.TypeRange = GetRange(parameter.AsClause.Type);
				}
				if (parameter.Modifiers.Any(SyntaxKind.ByRefKeyword))
					param.Direction = ArgumentDirection.Ref;
				else if (parameter.Modifiers.Any(SyntaxKind.ParamArrayKeyword))
					param.Direction = ArgumentDirection.ParamArray;
				param.IsOptional = parameter.Modifiers.Any(SyntaxKind.OptionalKeyword);
				if (parameter.Default != null)
					param.DefaultValueExpression = BuildExpression(parameter.Default.Value);
				AddAttributes(param, parameter.AttributeLists);
				result.Add(param);
			}
			return result;
		}
		Property BuildProperty(PropertyStatementSyntax statement, PropertyBlockSyntax block)
		{
			Property result = new VBProperty();
			SetDeclaration(result, statement.Identifier, block != null ? (SyntaxNode)block : statement, statement.AttributeLists, statement.Modifiers);
			SetReturnType(result, statement.AsClause);
			AddParameters(result, statement.ParameterList);
			result.GenerateParens = statement.ParameterList != null;
			AddImplements(result, statement.ImplementsClause);
			if (statement.Initializer != null)
				result.Initializer = BuildExpression(statement.Initializer.Value);
			AsNewClauseSyntax asNew = statement.AsClause as AsNewClauseSyntax;
			if (asNew != null)
				result.Initializer = BuildExpression(asNew.NewExpression);
			if (block == null)
			{
				result.IsAutoImplemented = !(statement.Parent is InterfaceBlockSyntax) && !result.IsAbstract;
				return result;
			}
			result.SetBlockStart(GetRange(statement));
			result.SetBlockEnd(GetRange(block.EndPropertyStatement));
			foreach (AccessorBlockSyntax accessor in block.Accessors)
				AddWithComments(result, accessor, BuildAccessor(accessor));
			AddComments(result, block.EndPropertyStatement.GetLeadingTrivia());
			return result;
		}
		Event BuildEvent(EventStatementSyntax statement, EventBlockSyntax block)
		{
			Event result = new VBEvent();
			SetDeclaration(result, statement.Identifier, block != null ? (SyntaxNode)block : statement, statement.AttributeLists, statement.Modifiers);
			SetReturnType(result, statement.AsClause);
			AddParameters(result, statement.ParameterList);
			AddImplements(result, statement.ImplementsClause);
			if (block == null)
				return result;
			result.SetBlockStart(GetRange(statement));
			result.SetBlockEnd(GetRange(block.EndEventStatement));
			foreach (AccessorBlockSyntax accessor in block.Accessors)
				AddWithComments(result, accessor, BuildAccessor(accessor));
			return result;
		}
		Accessor BuildAccessor(AccessorBlockSyntax block)
		{
			Accessor result;
			switch (block.Kind())
			{
				case SyntaxKind.GetAccessorBlock: result = new Get(); break;
				case SyntaxKind.SetAccessorBlock: result = new Set(); break;
				case SyntaxKind.AddHandlerAccessorBlock: result = new EventAdd(); break;
				case SyntaxKind.RemoveHandlerAccessorBlock: result = new EventRemove(); break;
				default: result = new EventRaise(); break;
			}
			AccessorStatementSyntax statement = block.AccessorStatement;
			SetDeclaration(result, statement.DeclarationKeyword, block, statement.AttributeLists, statement.Modifiers);
			foreach (Param parameter in BuildParameters(statement.ParameterList))
				result.AddParameter(parameter);
			if (result is PropertyAccessor && statement.ParameterList != null)
				((PropertyAccessor)result).ParensRange = GetRange(statement.ParameterList);
			result.SetBlockStart(GetRange(statement));
			result.SetBlockEnd(GetRange(block.EndBlockStatement));
			AddComments(result, statement.GetTrailingTrivia());
			AddStatements(result, block.Statements);
			AddComments(result, block.EndBlockStatement.GetLeadingTrivia());
			return result;
		}
		/// <summary>
		/// The variables of a declaration (Dim a, b As Integer = 1), linked in order; the first is
		/// returned and the others follow it in the parent.
		/// </summary>
		LanguageElement BuildVariables(StatementSyntax declaration, SeparatedSyntaxList<VariableDeclaratorSyntax> declarators, SyntaxTokenList modifiers, SyntaxList<AttributeListSyntax> attributes)
		{
			List<BaseVariable> variables = new List<BaseVariable>();
			bool isConst = modifiers.Any(SyntaxKind.ConstKeyword);
			foreach (VariableDeclaratorSyntax declarator in declarators)
			{
				TypeSyntax type = GetAsType(declarator.AsClause);
				AsNewClauseSyntax asNew = declarator.AsClause as AsNewClauseSyntax;
				ExpressionSyntax value = declarator.Initializer != null ? declarator.Initializer.Value : asNew != null ? asNew.NewExpression : null;
				foreach (ModifiedIdentifierSyntax name in declarator.Names)
				{
					string variableName = name.Identifier.ValueText;
					BaseVariable variable;
					if (isConst)
						variable = new Const(null, variableName, value == null ? null : BuildExpression(value));
					else if (value != null && type == null && declaration is LocalDeclarationStatementSyntax)
						variable = new ImplicitVariable(variableName, BuildExpression(value));	// Dim x = 5: the type is inferred
					else if (value != null)
						variable = new InitializedVariable(null, variableName, BuildExpression(value));
					else
						variable = new Variable(variableName);
					if (type != null)
					{
						TypeReferenceExpression typeReference = BuildType(type);
						if (name.ArrayBounds != null || name.ArrayRankSpecifiers.Count > 0)
							typeReference = new TypeReferenceExpression(typeReference, name.ArrayBounds != null ? name.ArrayBounds.Arguments.Count : name.ArrayRankSpecifiers[0].Rank);
						variable.SetMemberTypeReference(typeReference);
						variable.TypeRange = GetRange(type);
					}
					SetModifiers(variable, modifiers);
					variable.Name = variableName;
					variable.NameRange = GetRange(name.Identifier);
					// A Using statement's variable is its declarator alone (Using r As New StringReader("a")), as C#'s is; the
					// first of several starts with the declaration (Dim a As Integer, b As Integer), as C#'s starts with its type,
					// and a name the declarator's type follows (Dim a, b As Integer) ends with the name.
					variable.SetRange(declarators.Count == 1 && declarator.Names.Count == 1 && !(declaration is UsingStatementSyntax) ? GetRange(declaration)
						: new SourceRange(GetPoint(variables.Count == 0 && !(declaration is UsingStatementSyntax) ? declaration.SpanStart : name.SpanStart),
							GetPoint(name == declarator.Names[declarator.Names.Count - 1] ? declarator.Span.End : name.Span.End)));
					AddAttributes(variable, attributes);
					if (variables.Count > 0)
					{
						variables[variables.Count - 1].SetNextVariable(variable);
						variable.SetPreviousVariable(variables[variables.Count - 1]);
					}
					variables.Add(variable);
				}
			}
			if (variables.Count == 0)
				return null;
			for (int i = 1; i < variables.Count; i++)
				_Pending.Add(variables[i]);
			return variables[0];
		}
		// The elements that follow the one just built (the other variables of a declaration, the
		// else and catch parts of a statement): AddWithComments adds them after it.
		readonly List<LanguageElement> _Pending = new List<LanguageElement>();
		#endregion

		#region Comments
		void AddWithComments(LanguageElement parent, SyntaxNode node, LanguageElement element)
		{
			List<LanguageElement> following = new List<LanguageElement>(_Pending);
			_Pending.Clear();
			XmlDocComment doc = AddComments(parent, node.GetLeadingTrivia());
			if (element == null)
				return;
			parent.AddNode(element);
			foreach (LanguageElement next in following)
				parent.AddNode(next);
			AccessSpecifiedElement declaration = element as AccessSpecifiedElement;
			if (doc != null && declaration != null)
				declaration.SetDocComment(doc);
			if (node is StatementSyntax && !(node is MethodBlockBaseSyntax) && node.GetTrailingTrivia().Any(SyntaxKind.CommentTrivia))
				AddComments(parent, node.GetTrailingTrivia());
		}
		/// <summary>Adds the comments of the trivia to the parent; returns the last documentation comment.</summary>
		XmlDocComment AddComments(LanguageElement parent, SyntaxTriviaList trivia)
		{
			XmlDocComment lastDoc = null;
			foreach (SyntaxTrivia item in trivia)
			{
				if (item.IsKind(SyntaxKind.CommentTrivia))
				{
					string text = item.ToString();
					Comment comment = new Comment();
					comment.Name = text.StartsWith("'") || text.StartsWith("\u2018") || text.StartsWith("\u2019") ? text.Substring(1) : text.Length >= 3 ? text.Substring(3).TrimStart() : string.Empty;
					comment.SetCommentType(CommentType.SingleLine);
					SetCommentRange(comment, item.Span);
					parent.AddNode(comment);
					if (Comments != null)
						Comments.Add(comment);
					lastDoc = null;
				}
				else if (item.IsKind(SyntaxKind.DocumentationCommentTrivia))
				{
					XmlDocComment doc = ReadDocComment(item);
					string text = item.ToFullString().TrimEnd('\r', '\n');
					TextSpan span = new TextSpan(item.FullSpan.Start, text.Length);
					doc.Name = GetDocText(text);
					doc.SetCommentType(text.IndexOf('\n') >= 0 ? CommentType.MultiLine : CommentType.SingleLine);
					SetCommentRange(doc, span);
					parent.AddNode(doc);
					if (Comments != null)
						Comments.Add(doc);
					lastDoc = doc;
				}
			}
			return lastDoc;
		}
		/// <summary>
		/// The documentation comment with its XML read by the registered XML doc parser, its elements
		/// placed in the document; an empty one where no XML doc parser is registered.
		/// </summary>
		XmlDocComment ReadDocComment(SyntaxTrivia trivia)
		{
			if (!ParserServices.HasXmlDocParser)
				return new XmlDocComment();
			SourcePoint start = GetPoint(trivia.FullSpan.Start);
			return ParserServices.XmlDocParser.ParseXmlDocComment(trivia.ToFullString(), "'''", start.Line, start.Offset) ?? new XmlDocComment();
		}
		/// <summary>The text of a documentation comment: its lines without the ''' marks, as the C# parser keeps them.</summary>
		static string GetDocText(string text)
		{
			List<string> lines = new List<string>();
			foreach (string line in text.Split('\n'))
			{
				string trimmed = line.Trim();
				if (trimmed.StartsWith("'''"))
					trimmed = trimmed.Substring(3).Trim();
				if (trimmed.Length > 0)
					lines.Add(trimmed);
			}
			return string.Join(Environment.NewLine, lines.ToArray());
		}
		void SetCommentRange(Comment comment, TextSpan span)
		{
			comment.SetRange(GetRange(span));
			comment.StartPos = span.Start;
			comment.EndPos = span.End;
		}
		#endregion

		#region Regions
		void BuildRegions(CompilationUnitSyntax root, SourceFile file)
		{
			LanguageElement regionRoot = RegionContext;
			if (regionRoot == null && file != null)
			{
				if (file.RegionRootNode == null)
				{
					file.RegionRootNode = new RegionDirective();
					file.RegionRootNode.SetParent(file);
				}
				regionRoot = file.RegionRootNode;
			}
			if (regionRoot == null)
				return;
			Stack<RegionDirective> open = new Stack<RegionDirective>();
			foreach (SyntaxTrivia trivia in root.DescendantTrivia())
			{
				if (trivia.IsKind(SyntaxKind.RegionDirectiveTrivia))
				{
					RegionDirectiveTriviaSyntax directive = (RegionDirectiveTriviaSyntax)trivia.GetStructure();
					RegionDirective region = new RegionDirective();
					region.Name = directive.Name.ValueText;
					region.NameRange = GetRange(directive.Name);
					region.SetRange(GetRange(directive));
					(open.Count > 0 ? open.Peek() : regionRoot).AddNode(region);
					open.Push(region);
				}
				else if (trivia.IsKind(SyntaxKind.EndRegionDirectiveTrivia) && open.Count > 0)
				{
					RegionDirective region = open.Pop();
					region.SetRange(new SourceRange(region.Range.Start, GetPoint(trivia.GetStructure().Span.End)));
				}
			}
		}
		#endregion

		#region Compiler directives
		/// <summary>
		/// The compiler directives other than regions, added under DirectiveRoot in the order of the
		/// text: #Const names its symbol, #If and #ElseIf hold their condition and whether their branch
		/// is compiled (under the file's #Const symbols that precede it), #ExternalSource its line and
		/// file, #Disable/#Enable Warning and #ExternalChecksum their text.
		/// </summary>
		void BuildDirectives(CompilationUnitSyntax root)
		{
			if (DirectiveRoot == null)
				return;
			// Roslyn reads the code of a branch that isn't compiled, directives included, as disabled
			// text: each directive seen here is in compiled code.
			StringBuilder constants = new StringBuilder();
			// For each open #If: whether one of its branches was taken.
			Stack<bool> taken = new Stack<bool>();
			foreach (SyntaxTrivia trivia in root.DescendantTrivia())
			{
				if (!trivia.IsDirective || trivia.IsKind(SyntaxKind.RegionDirectiveTrivia) || trivia.IsKind(SyntaxKind.EndRegionDirectiveTrivia))
					continue;
				DirectiveTriviaSyntax syntax = (DirectiveTriviaSyntax)trivia.GetStructure();
				CompilerDirective directive;
				switch (syntax.Kind())
				{
					case SyntaxKind.ConstDirectiveTrivia:
						ConstDirectiveTriviaSyntax constant = (ConstDirectiveTriviaSyntax)syntax;
						directive = new DefineDirective();
						directive.Name = constant.Name.ValueText;
						if (!constant.Name.IsMissing)
							directive.NameRange = GetRange(constant.Name);
						constants.Append(syntax.ToString()).Append('\n');
						break;
					case SyntaxKind.IfDirectiveTrivia:
					case SyntaxKind.ElseIfDirectiveTrivia:
						IfDirectiveTriviaSyntax condition = (IfDirectiveTriviaSyntax)syntax;
						bool earlier = syntax.IsKind(SyntaxKind.ElseIfDirectiveTrivia) && taken.Count > 0 && taken.Pop();
						bool value = !earlier && IsTrue(root, constants, condition.Condition);
						taken.Push(earlier || value);
						if (syntax.IsKind(SyntaxKind.IfDirectiveTrivia))
						{
							IfDirective ifDirective = new IfDirective();
							ifDirective.Expression = condition.Condition.ToString();
							ifDirective.ExpressionValue = value;
							directive = ifDirective;
						}
						else
						{
							ElifDirective elseIf = new ElifDirective();
							elseIf.Expression = condition.Condition.ToString();
							elseIf.ExpressionValue = value;
							directive = elseIf;
						}
						directive.Name = condition.Condition.ToString();
						directive.NameRange = GetRange(condition.Condition);
						break;
					case SyntaxKind.ElseDirectiveTrivia:
						directive = new ElseDirective();
						break;
					case SyntaxKind.EndIfDirectiveTrivia:
						if (taken.Count > 0)
							taken.Pop();
						directive = new EndIfDirective();
						break;
					case SyntaxKind.DisableWarningDirectiveTrivia:
					case SyntaxKind.EnableWarningDirectiveTrivia:
					case SyntaxKind.ExternalChecksumDirectiveTrivia:
						PragmaDirective pragma = new PragmaDirective();
						pragma.Text = pragma.Name = GetDirectiveText(syntax);
						directive = pragma;
						break;
					case SyntaxKind.ExternalSourceDirectiveTrivia:
						ExternalSourceDirectiveTriviaSyntax source = (ExternalSourceDirectiveTriviaSyntax)syntax;
						LineDirective line = new LineDirective();
						if (source.LineStart.IsKind(SyntaxKind.IntegerLiteralToken))
							line.LineNumber = Convert.ToInt32(source.LineStart.Value);
						if (!source.ExternalSource.IsMissing)
							line.FileName = source.ExternalSource.ValueText;
						line.Name = source.LineStart.Text;
						directive = line;
						break;
					case SyntaxKind.EndExternalSourceDirectiveTrivia:
						// Back to the file's own lines, as C#'s #line default.
						directive = new LineDirective();
						directive.Name = GetDirectiveText(syntax);
						break;
					default:
						// #R and the directives Roslyn can't read: Name is the directive's text.
						directive = new CompilerDirective();
						directive.Name = syntax.ToString().Trim();
						break;
				}
				directive.SetRange(GetRange(syntax));
				DirectiveRoot.AddNode(directive);
			}
		}
		/// <summary>The text of a directive after its #.</summary>
		static string GetDirectiveText(DirectiveTriviaSyntax syntax)
		{
			return syntax.ToString().Substring(syntax.HashToken.Span.End - syntax.Span.Start).Trim();
		}
		/// <summary>
		/// Whether the condition holds under the #Const symbols given: Roslyn reads a text of those
		/// constants and an #If of the condition, whose branch is disabled text where it is false.
		/// </summary>
		static bool IsTrue(CompilationUnitSyntax root, StringBuilder constants, ExpressionSyntax condition)
		{
			if (condition.IsMissing)
				return false;
			string probe = constants + "#If " + condition + " Then\nx\n#End If\n";
			SyntaxNode tree = VisualBasicSyntaxTree.ParseText(probe, (VisualBasicParseOptions)root.SyntaxTree.Options).GetRoot();
			foreach (SyntaxTrivia trivia in tree.DescendantTrivia())
				if (trivia.IsKind(SyntaxKind.DisabledTextTrivia))
					return false;
			return true;
		}
		#endregion

		#region Statements
		public void AddStatements(LanguageElement parent, SyntaxList<StatementSyntax> statements)
		{
			foreach (StatementSyntax statement in statements)
				AddWithComments(parent, statement, BuildStatement(statement));
		}
		/// <summary>Adds the body and its closing statement's comments; sets the block's range.</summary>
		T Body<T>(T element, SyntaxNode whole, SyntaxNode start, SyntaxList<StatementSyntax> statements, SyntaxNode end) where T : DelimiterCapableBlock
		{
			element.SetRange(GetRange(whole));
			if (start != null)
			{
				element.SetBlockStart(GetRange(start));
				AddComments(element, start.GetTrailingTrivia());
			}
			if (end != null)
				element.SetBlockEnd(GetRange(end));
			AddStatements(element, statements);
			if (end != null)
				AddComments(element, end.GetLeadingTrivia());
			return element;
		}
		LanguageElement BuildStatement(StatementSyntax statement)
		{
			switch (statement.Kind())
			{
				case SyntaxKind.LocalDeclarationStatement:
					{
						LocalDeclarationStatementSyntax local = (LocalDeclarationStatementSyntax)statement;
						return BuildVariables(local, local.Declarators, local.Modifiers, default(SyntaxList<AttributeListSyntax>))
							?? Located(new ExpressionStatement(), statement);
					}
				case SyntaxKind.ExpressionStatement:
					return FromExpression(((ExpressionStatementSyntax)statement).Expression, statement);
				case SyntaxKind.CallStatement:
					return Located(new CallStatement(BuildExpression(((CallStatementSyntax)statement).Invocation)), statement);
				case SyntaxKind.SimpleAssignmentStatement:
				case SyntaxKind.MidAssignmentStatement:
				case SyntaxKind.AddAssignmentStatement:
				case SyntaxKind.SubtractAssignmentStatement:
				case SyntaxKind.MultiplyAssignmentStatement:
				case SyntaxKind.DivideAssignmentStatement:
				case SyntaxKind.IntegerDivideAssignmentStatement:
				case SyntaxKind.ExponentiateAssignmentStatement:
				case SyntaxKind.LeftShiftAssignmentStatement:
				case SyntaxKind.RightShiftAssignmentStatement:
				case SyntaxKind.ConcatenateAssignmentStatement:
					{
						AssignmentStatementSyntax assignment = (AssignmentStatementSyntax)statement;
						Expression left = BuildExpression(assignment.Left);
						if (left is ElementReferenceExpression)
							((ElementReferenceExpression)left).IsModified = true;
						return Located(new Assignment(left, GetAssignmentOperator(statement.Kind()), BuildExpression(assignment.Right)), statement);
					}
				case SyntaxKind.MultiLineIfBlock:
					return BuildIf((MultiLineIfBlockSyntax)statement);
				case SyntaxKind.SingleLineIfStatement:
					{
						SingleLineIfStatementSyntax single = (SingleLineIfStatementSyntax)statement;
						If result = new If(BuildExpression(single.Condition));
						result.IsOneLine = true;
						// a statement's keyword names it (an issue of the statement is shown there)
						result.NameRange = GetRange(single.IfKeyword);
						Body(result, single.ElseClause == null ? (SyntaxNode)single : null, null, single.Statements, null);
						if (single.ElseClause != null)
						{
							result.SetRange(new SourceRange(GetPoint(single.SpanStart), GetPoint(single.ElseClause.SpanStart)));
							Else part = Body(new Else(), single.ElseClause, null, single.ElseClause.Statements, null);
							part.NameRange = GetRange(single.ElseClause.ElseKeyword);
							_Pending.Add(part);
						}
						return result;
					}
				case SyntaxKind.ForBlock:
					return BuildFor((ForBlockSyntax)statement);
				case SyntaxKind.ForEachBlock:
					{
						ForEachBlockSyntax block = (ForEachBlockSyntax)statement;
						ForEach result = new VBForEach(BuildLoopVariable(block.ForEachStatement.ControlVariable), BuildExpression(block.ForEachStatement.Expression));
						if (block.NextStatement != null && block.NextStatement.ControlVariables.Count > 0)
							result.NextExpression = BuildExpression(block.NextStatement.ControlVariables[0]);
						return Body(result, block, block.ForEachStatement, block.Statements, block.NextStatement);
					}
				case SyntaxKind.WhileBlock:
					{
						WhileBlockSyntax block = (WhileBlockSyntax)statement;
						return Body(new While(BuildExpression(block.WhileStatement.Condition)), block, block.WhileStatement, block.Statements, block.EndWhileStatement);
					}
				case SyntaxKind.SimpleDoLoopBlock:
				case SyntaxKind.DoWhileLoopBlock:
				case SyntaxKind.DoUntilLoopBlock:
				case SyntaxKind.DoLoopWhileBlock:
				case SyntaxKind.DoLoopUntilBlock:
					{
						DoLoopBlockSyntax block = (DoLoopBlockSyntax)statement;
						WhileOrUntilClauseSyntax clause = block.DoStatement.WhileOrUntilClause ?? block.LoopStatement.WhileOrUntilClause;
						Do result = new Do();
						if (clause != null)
						{
							Expression condition = BuildExpression(clause.Condition);
							// Do Until c loops while c is false.
							if (clause.IsKind(SyntaxKind.UntilClause))
								condition = Located(new LogicalInversion(condition), clause);
							result.Condition = condition;
						}
						return Body(result, block, block.DoStatement, block.Statements, block.LoopStatement);
					}
				case SyntaxKind.SelectBlock:
					return BuildSelect((SelectBlockSyntax)statement);
				case SyntaxKind.TryBlock:
					return BuildTry((TryBlockSyntax)statement);
				case SyntaxKind.ReturnStatement:
					{
						ReturnStatementSyntax ret = (ReturnStatementSyntax)statement;
						Return returned = Located(new Return(ret.Expression == null ? null : BuildExpression(ret.Expression)), statement);
						returned.NameRange = GetRange(ret.ReturnKeyword);
						return returned;
					}
				case SyntaxKind.YieldStatement:
					{
						YieldStatementSyntax yield = (YieldStatementSyntax)statement;
						YieldReturn yielded = Located(new YieldReturn(BuildExpression(yield.Expression)), statement);
						yielded.NameRange = GetRange(yield.YieldKeyword);
						return yielded;
					}
				case SyntaxKind.ThrowStatement:
					{
						ThrowStatementSyntax thr = (ThrowStatementSyntax)statement;
						Throw result = Located(new Throw(thr.Expression == null ? null : BuildExpression(thr.Expression)), statement);
						result.NameRange = GetRange(thr.ThrowKeyword);
						return result;
					}
				case SyntaxKind.ExitDoStatement: return Located(new Exit(ExitKind.Do), statement);
				case SyntaxKind.ExitForStatement: return Located(new Exit(ExitKind.For), statement);
				case SyntaxKind.ExitWhileStatement: return Located(new Exit(ExitKind.While), statement);
				case SyntaxKind.ExitSelectStatement: return Located(new Exit(ExitKind.Select), statement);
				case SyntaxKind.ExitTryStatement: return Located(new Exit(ExitKind.Try), statement);
				case SyntaxKind.ExitSubStatement: return Located(new Exit(ExitKind.Sub), statement);
				case SyntaxKind.ExitFunctionStatement: return Located(new Exit(ExitKind.Function), statement);
				case SyntaxKind.ExitPropertyStatement: return Located(new Exit(ExitKind.Property), statement);
				case SyntaxKind.ContinueForStatement: return Located(new VBContinue(ContinueKind.For), statement);
				case SyntaxKind.ContinueDoStatement: return Located(new VBContinue(ContinueKind.Do), statement);
				case SyntaxKind.ContinueWhileStatement: return Located(new VBContinue(ContinueKind.While), statement);
				case SyntaxKind.StopStatement: return Located(new Stop(), statement);
				case SyntaxKind.ResumeStatement:
				case SyntaxKind.ResumeNextStatement:
				case SyntaxKind.ResumeLabelStatement:
					{
						ResumeStatementSyntax resume = (ResumeStatementSyntax)statement;
						Resume result = Located(new Resume(), statement);
						result.IsNext = statement.IsKind(SyntaxKind.ResumeNextStatement);
						if (resume.Label != null && !result.IsNext)
							result.Label = resume.Label.LabelToken.ValueText;
						return result;
					}
				case SyntaxKind.GoToStatement:
					return Located(new Goto(((GoToStatementSyntax)statement).Label.LabelToken.ValueText), statement);
				case SyntaxKind.LabelStatement:
					return Located(new Label(((LabelStatementSyntax)statement).LabelToken.ValueText), statement);
				case SyntaxKind.SyncLockBlock:
					{
						SyncLockBlockSyntax block = (SyncLockBlockSyntax)statement;
						return Body(new Lock(BuildExpression(block.SyncLockStatement.Expression)), block, block.SyncLockStatement, block.Statements, block.EndSyncLockStatement);
					}
				case SyntaxKind.WithBlock:
					{
						WithBlockSyntax block = (WithBlockSyntax)statement;
						With with = Body(new With(BuildExpression(block.WithStatement.Expression)), block, block.WithStatement, block.Statements, block.EndWithStatement);
						// the body's code runs from its first statement to the end of its last, as a C# type's members do
						if (block.Statements.Count > 0)
							with.BlockCodeRange = GetRange(TextSpan.FromBounds(block.Statements[0].SpanStart, block.Statements[block.Statements.Count - 1].Span.End));
						return with;
					}
				case SyntaxKind.UsingBlock:
					{
						UsingBlockSyntax block = (UsingBlockSyntax)statement;
						UsingStatement result = new UsingStatement();
						if (block.UsingStatement.Expression != null)
							result.AddInitializer(BuildExpression(block.UsingStatement.Expression));
						LanguageElement first = block.UsingStatement.Variables.Count == 0 ? null
							: BuildVariables(block.UsingStatement, block.UsingStatement.Variables, default(SyntaxTokenList), default(SyntaxList<AttributeListSyntax>));
						for (BaseVariable variable = first as BaseVariable; variable != null; variable = variable.NextVariable)
							result.AddInitializer(variable);
						_Pending.Clear();
						return Body(result, block, block.UsingStatement, block.Statements, block.EndUsingStatement);
					}
				case SyntaxKind.AddHandlerStatement:
				case SyntaxKind.RemoveHandlerStatement:
					{
						AddRemoveHandlerStatementSyntax handler = (AddRemoveHandlerStatementSyntax)statement;
						Expression eventExpression = BuildExpression(handler.EventExpression);
						Expression address = BuildExpression(handler.DelegateExpression);
						return Located(statement.IsKind(SyntaxKind.AddHandlerStatement) ? (Statement)new AddHandler(eventExpression, address)
							: new RemoveHandler(eventExpression, address), statement);
					}
				case SyntaxKind.RaiseEventStatement:
					{
						RaiseEventStatementSyntax raise = (RaiseEventStatementSyntax)statement;
						MethodCallExpression call = new MethodCallExpression(BuildExpression(raise.Name));
						call.AddArguments(BuildArguments(raise.ArgumentList));
						return Located(new RaiseEvent(Located(call, raise)), statement);
					}
			}
			// Statements the model has no kind for (and text with errors) keep their range and text.
			ExpressionStatement other = Located(new ExpressionStatement(), statement);
			other.Name = statement.ToString();
			return other;
		}
		static AssignmentOperatorType GetAssignmentOperator(SyntaxKind kind)
		{
			switch (kind)
			{
				case SyntaxKind.AddAssignmentStatement: return AssignmentOperatorType.PlusEquals;
				case SyntaxKind.SubtractAssignmentStatement: return AssignmentOperatorType.MinusEquals;
				case SyntaxKind.MultiplyAssignmentStatement: return AssignmentOperatorType.StarEquals;
				case SyntaxKind.DivideAssignmentStatement: return AssignmentOperatorType.SlashEquals;
				case SyntaxKind.IntegerDivideAssignmentStatement: return AssignmentOperatorType.BackSlashEquals;
				case SyntaxKind.ExponentiateAssignmentStatement: return AssignmentOperatorType.ExponentiationAssign;
				case SyntaxKind.LeftShiftAssignmentStatement: return AssignmentOperatorType.ShiftLeftEquals;
				case SyntaxKind.RightShiftAssignmentStatement: return AssignmentOperatorType.ShiftRightEquals;
				case SyntaxKind.ConcatenateAssignmentStatement: return AssignmentOperatorType.ConcatenateAssign;
				default: return AssignmentOperatorType.Assignment;
			}
		}
		Statement FromExpression(ExpressionSyntax syntax, StatementSyntax statement)
		{
			Expression expression = BuildExpression(syntax);
			if (expression is ReferenceExpressionBase && !(expression is MethodReferenceExpression) && syntax is MemberAccessExpressionSyntax || syntax is IdentifierNameSyntax)
			{
				// A call without parentheses (Foo or obj.Bar): a call of the method it names.
				MethodCallExpression call = Located(new MethodCallExpression(ToMethodReference(expression)), syntax);
				expression = call;
			}
			Statement result = Statement.FromExpression(expression);
			return Located(result, statement);
		}
		If BuildIf(MultiLineIfBlockSyntax block)
		{
			If result = new If(BuildExpression(block.IfStatement.Condition));
			SyntaxNode firstEnd = block.ElseIfBlocks.Count > 0 ? (SyntaxNode)block.ElseIfBlocks[0] : block.ElseBlock ?? (SyntaxNode)block.EndIfStatement;
			Body(result, block, block.IfStatement, block.Statements, null);
			// a statement's keyword names it (an issue of the statement is shown there)
			result.NameRange = GetRange(block.IfStatement.IfKeyword);
			result.SetRange(new SourceRange(GetPoint(block.SpanStart), block.ElseIfBlocks.Count > 0 || block.ElseBlock != null ? GetPoint(firstEnd.SpanStart) : GetPoint(block.Span.End)));
			if (block.ElseIfBlocks.Count == 0 && block.ElseBlock == null)
				result.SetBlockEnd(GetRange(block.EndIfStatement));
			List<LanguageElement> parts = new List<LanguageElement>();
			for (int i = 0; i < block.ElseIfBlocks.Count; i++)
			{
				ElseIfBlockSyntax elseIf = block.ElseIfBlocks[i];
				AddComments(parts.Count > 0 ? parts[parts.Count - 1] : result, elseIf.ElseIfStatement.GetLeadingTrivia());
				ElseIf part = new ElseIf(BuildExpression(elseIf.ElseIfStatement.Condition));
				Body(part, elseIf, elseIf.ElseIfStatement, elseIf.Statements, null);
				part.NameRange = GetRange(elseIf.ElseIfStatement.ElseIfKeyword);
				if (i == block.ElseIfBlocks.Count - 1 && block.ElseBlock == null)
				{
					part.SetRange(new SourceRange(part.Range.Start, GetPoint(block.Span.End)));
					part.SetBlockEnd(GetRange(block.EndIfStatement));
				}
				parts.Add(part);
			}
			if (block.ElseBlock != null)
			{
				AddComments(parts.Count > 0 ? parts[parts.Count - 1] : result, block.ElseBlock.ElseStatement.GetLeadingTrivia());
				Else part = Body(new Else(), block.ElseBlock, block.ElseBlock.ElseStatement, block.ElseBlock.Statements, block.EndIfStatement);
				part.SetRange(new SourceRange(GetPoint(block.ElseBlock.SpanStart), GetPoint(block.Span.End)));
				part.NameRange = GetRange(block.ElseBlock.ElseStatement.ElseKeyword);
				parts.Add(part);
			}
			_Pending.AddRange(parts);
			return result;
		}
		VBFor BuildFor(ForBlockSyntax block)
		{
			ForStatementSyntax statement = block.ForStatement;
			VBFor result = new VBFor();
			VariableDeclaratorSyntax declarator = statement.ControlVariable as VariableDeclaratorSyntax;
			Expression from = BuildExpression(statement.FromValue);
			if (declarator != null)
			{
				// For i As Integer = 1 To 10: the loop declares its counter.
				InitializedVariable counter = new InitializedVariable(null, declarator.Names[0].Identifier.ValueText, from);
				TypeSyntax type = GetAsType(declarator.AsClause);
				if (type != null)
					counter.SetMemberTypeReference(BuildType(type));
				counter.NameRange = GetRange(declarator.Names[0].Identifier);
				counter.SetRange(new SourceRange(GetPoint(declarator.SpanStart), GetPoint(statement.FromValue.Span.End)));
				result.ImplicitVariable = counter;
			}
			else
			{
				ExpressionSyntax control = (ExpressionSyntax)statement.ControlVariable;
				AssignmentExpression initializer = new AssignmentExpression(BuildExpression(control), "=", from);
				initializer.SetRange(new SourceRange(GetPoint(control.SpanStart), GetPoint(statement.FromValue.Span.End)));
				result.AddInitializer(initializer);
			}
			result.ToExpression = BuildExpression(statement.ToValue);
			if (statement.StepClause != null)
				result.StepExpression = BuildExpression(statement.StepClause.StepValue);
			if (block.NextStatement != null)
				foreach (ExpressionSyntax next in block.NextStatement.ControlVariables)
					result.AddNextExpression(BuildExpression(next));
			return Body(result, block, statement, block.Statements, block.NextStatement);
		}
		LanguageElement BuildLoopVariable(VisualBasicSyntaxNode control)
		{
			VariableDeclaratorSyntax declarator = control as VariableDeclaratorSyntax;
			if (declarator == null)
				return BuildExpression((ExpressionSyntax)control);
			Variable variable = new Variable(declarator.Names[0].Identifier.ValueText);
			TypeSyntax type = GetAsType(declarator.AsClause);
			if (type != null)
				variable.SetMemberTypeReference(BuildType(type));
			variable.NameRange = GetRange(declarator.Names[0].Identifier);
			return Located(variable, declarator);
		}
		Switch BuildSelect(SelectBlockSyntax block)
		{
			Switch result = new Switch(BuildExpression(block.SelectStatement.Expression));
			result.SetRange(GetRange(block));
			result.NameRange = GetRange(block.SelectStatement.SelectKeyword);
			result.SetBlockStart(GetRange(block.SelectStatement));
			result.SetBlockEnd(GetRange(block.EndSelectStatement));
			foreach (CaseBlockSyntax caseBlock in block.CaseBlocks)
			{
				Case part = new Case();
				foreach (CaseClauseSyntax clause in caseBlock.CaseStatement.Cases)
				{
					if (clause is ElseCaseClauseSyntax)
					{
						part.IsDefault = true;
						continue;
					}
					CaseClause caseClause = BuildCaseClause(clause);
					if (part.Expression == null && caseClause.StartExpression != null && clause is SimpleCaseClauseSyntax)
						part.Expression = BuildExpression(((SimpleCaseClauseSyntax)clause).Value);
					part.AddCaseClause(caseClause);
				}
				AddWithComments(result, caseBlock, Body(part, caseBlock, caseBlock.CaseStatement, caseBlock.Statements, null));
			}
			AddComments(result, block.EndSelectStatement.GetLeadingTrivia());
			return result;
		}
		CaseClause BuildCaseClause(CaseClauseSyntax clause)
		{
			CaseClause result;
			SimpleCaseClauseSyntax simple = clause as SimpleCaseClauseSyntax;
			RangeCaseClauseSyntax range = clause as RangeCaseClauseSyntax;
			RelationalCaseClauseSyntax relational = clause as RelationalCaseClauseSyntax;
			if (simple != null)
				result = new CaseClause(BuildExpression(simple.Value), null);
			else if (range != null)
				result = new CaseClause(BuildExpression(range.LowerBound), BuildExpression(range.UpperBound));
			else
			{
				result = new CaseClause(BuildExpression(relational.Value), null);
				result.ComparisonOperator = relational.OperatorToken.Text;
			}
			return Located(result, clause);
		}
		Try BuildTry(TryBlockSyntax block)
		{
			Try result = new Try();
			SyntaxNode tryEnd = block.CatchBlocks.Count > 0 ? (SyntaxNode)block.CatchBlocks[0] : (SyntaxNode)block.FinallyBlock ?? block.EndTryStatement;
			Body(result, block, block.TryStatement, block.Statements, null);
			// a statement's keyword names it (an issue of the statement is shown there)
			result.NameRange = GetRange(block.TryStatement.TryKeyword);
			result.SetRange(new SourceRange(GetPoint(block.SpanStart), GetPoint(tryEnd.SpanStart)));
			List<LanguageElement> parts = new List<LanguageElement>();
			foreach (CatchBlockSyntax catchBlock in block.CatchBlocks)
			{
				CatchStatementSyntax statement = catchBlock.CatchStatement;
				AddComments(parts.Count > 0 ? parts[parts.Count - 1] : result, statement.GetLeadingTrivia());
				LanguageElement variable = null;
				if (statement.IdentifierName != null)
				{
					Variable exception = new Variable(statement.IdentifierName.Identifier.ValueText);
					if (statement.AsClause != null)
						exception.SetMemberTypeReference(BuildType(statement.AsClause.Type));
					exception.NameRange = GetRange(statement.IdentifierName);
					exception.SetRange(statement.AsClause == null ? GetRange(statement.IdentifierName)
						: new SourceRange(GetPoint(statement.IdentifierName.SpanStart), GetPoint(statement.AsClause.Span.End)));
					variable = exception;
				}
				Catch part = new Catch(variable, statement.WhenClause == null ? null : BuildExpression(statement.WhenClause.Filter));
				if (variable != null)
					part.AddDetailNode(variable);
				// its keyword names the section (an issue of the catch is shown there)
				part.NameRange = GetRange(statement.CatchKeyword);
				parts.Add(Body(part, catchBlock, statement, catchBlock.Statements, null));
			}
			if (block.FinallyBlock != null)
			{
				AddComments(parts.Count > 0 ? parts[parts.Count - 1] : result, block.FinallyBlock.FinallyStatement.GetLeadingTrivia());
				Finally part = Body(new Finally(), block.FinallyBlock, block.FinallyBlock.FinallyStatement, block.FinallyBlock.Statements, null);
				part.NameRange = GetRange(block.FinallyBlock.FinallyStatement.FinallyKeyword);
				parts.Add(part);
			}
			_Pending.AddRange(parts);
			return result;
		}
		#endregion

		#region Expressions
		List<Expression> BuildArguments(ArgumentListSyntax list)
		{
			List<Expression> result = new List<Expression>();
			if (list == null)
				return result;
			foreach (ArgumentSyntax argument in list.Arguments)
			{
				SimpleArgumentSyntax simple = argument as SimpleArgumentSyntax;
				if (simple == null)
				{
					result.Add(Located(new EmptyArgumentExpression(), argument));
					continue;
				}
				Expression value = BuildExpression(simple.Expression);
				if (simple.NameColonEquals != null)
				{
					AttributeVariableInitializer named = new AttributeVariableInitializer(
						Located(new ElementReferenceExpression(simple.NameColonEquals.Name.Identifier.ValueText), simple.NameColonEquals.Name), value);
					value = Located(named, simple);
				}
				result.Add(value);
			}
			return result;
		}
		public TypeReferenceExpression BuildType(TypeSyntax type)
		{
			if (_Text == null)
				_Text = type.SyntaxTree.GetText();
			TypeReferenceExpression result;
			switch (type.Kind())
			{
				case SyntaxKind.QualifiedName:
					{
						QualifiedNameSyntax qualified = (QualifiedNameSyntax)type;
						result = BuildSimpleType(qualified.Right);
						TypeReferenceExpression qualifier = BuildType(qualified.Left);
						result = new TypeReferenceExpression(qualified.Right.Identifier.ValueText, GetRange(qualified), qualifier);
						AddTypeArguments(result, qualified.Right as GenericNameSyntax);
						break;
					}
				case SyntaxKind.ArrayType:
					{
						ArrayTypeSyntax array = (ArrayTypeSyntax)type;
						result = BuildType(array.ElementType);
						foreach (ArrayRankSpecifierSyntax rank in array.RankSpecifiers)
							result = new TypeReferenceExpression(result, rank.Rank);
						break;
					}
				case SyntaxKind.NullableType:
					result = new TypeReferenceExpression(BuildType(((NullableTypeSyntax)type).ElementType), true);
					break;
				case SyntaxKind.PredefinedType:
					result = new TypeReferenceExpression(((PredefinedTypeSyntax)type).Keyword.Text);
					break;
				default:
					SimpleNameSyntax simple = type as SimpleNameSyntax;
					result = simple != null ? BuildSimpleType(simple) : new TypeReferenceExpression(type.ToString());
					break;
			}
			result.SetRange(GetRange(type));
			result.NameRange = GetRange(type is QualifiedNameSyntax ? ((QualifiedNameSyntax)type).Right : type);
			return result;
		}
		TypeReferenceExpression BuildSimpleType(SimpleNameSyntax name)
		{
			TypeReferenceExpression result = new TypeReferenceExpression(name.Identifier.ValueText);
			AddTypeArguments(result, name as GenericNameSyntax);
			return result;
		}
		void AddTypeArguments(TypeReferenceExpression type, GenericNameSyntax generic)
		{
			if (generic == null)
				return;
			foreach (TypeSyntax argument in generic.TypeArgumentList.Arguments)
				type.AddTypeArgument(BuildType(argument));
		}
		static MethodReferenceExpression ToMethodReference(Expression expression)
		{
			MethodReferenceExpression result;
			ElementReferenceExpression reference = expression as ElementReferenceExpression;
			if (reference == null)
				return null;
			result = new MethodReferenceExpression(reference.Qualifier, reference.Name, reference.NameRange);
			result.SetRange(reference.Range);
			result.NameRange = reference.NameRange;
			return result;
		}
		public Expression BuildExpression(ExpressionSyntax syntax)
		{
			if (syntax == null)
				return null;
			if (_Text == null)
				_Text = syntax.SyntaxTree.GetText();
			Expression result = BuildExpressionCore(syntax);
			if (result.Range.IsEmpty)
				result.SetRange(GetRange(syntax));
			return result;
		}
		Expression BuildExpressionCore(ExpressionSyntax syntax)
		{
			switch (syntax.Kind())
			{
				case SyntaxKind.NumericLiteralExpression:
				case SyntaxKind.StringLiteralExpression:
				case SyntaxKind.CharacterLiteralExpression:
				case SyntaxKind.TrueLiteralExpression:
				case SyntaxKind.FalseLiteralExpression:
				case SyntaxKind.NothingLiteralExpression:
				case SyntaxKind.DateLiteralExpression:
					{
						SyntaxToken token = ((LiteralExpressionSyntax)syntax).Token;
						PrimitiveExpression result = new PrimitiveExpression(token.Text);
						if (token.Value != null)
							result.PrimitiveValue = token.Value;
						if (syntax.IsKind(SyntaxKind.StringLiteralExpression))
						{
							result.PrimitiveType = PrimitiveType.String;
							if (TextStrings != null)
								TextStrings.Add(result);
						}
						else if (syntax.IsKind(SyntaxKind.CharacterLiteralExpression))
							result.PrimitiveType = PrimitiveType.Char;
						else if (syntax.IsKind(SyntaxKind.DateLiteralExpression))
							result.PrimitiveType = PrimitiveType.DateTime;
						return result;
					}
				case SyntaxKind.IdentifierName:
					{
						IdentifierNameSyntax name = (IdentifierNameSyntax)syntax;
						ElementReferenceExpression result = new ElementReferenceExpression(name.Identifier.ValueText, GetRange(name.Identifier));
						result.NameRange = GetRange(name.Identifier);
						result.SetRange(GetRange(syntax));
						return result;
					}
				case SyntaxKind.GenericName:
				case SyntaxKind.PredefinedType:
				case SyntaxKind.ArrayType:
				case SyntaxKind.NullableType:
					return BuildType((TypeSyntax)syntax);
				case SyntaxKind.QualifiedName:
					{
						QualifiedNameSyntax qualified = (QualifiedNameSyntax)syntax;
						return new QualifiedElementReference(BuildExpression(qualified.Left), qualified.Right.Identifier.ValueText, GetRange(qualified.Right));
					}
				case SyntaxKind.SimpleMemberAccessExpression:
				case SyntaxKind.DictionaryAccessExpression:
					{
						MemberAccessExpressionSyntax access = (MemberAccessExpressionSyntax)syntax;
						Expression source = access.Expression == null ? null : BuildExpression(access.Expression);
						// a leading dot (.Name in a With block) reads the With's object: a member access at the dot stands for it
						MemberAccessExpression withObject = null;
						if (source == null)
						{
							withObject = new MemberAccessExpression();
							withObject.SetRange(GetRange(access.OperatorToken));
						}
						QualifiedElementReference result = new QualifiedElementReference(source ?? withObject, access.Name.Identifier.ValueText, GetRange(access.Name));
						result.SetNameRange(GetRange(access.Name));
						if (withObject != null)
							result.SetRange(GetRange(access));
						return result;
					}
				case SyntaxKind.InvocationExpression:
					{
						InvocationExpressionSyntax invocation = (InvocationExpressionSyntax)syntax;
						Expression target = BuildExpression(invocation.Expression);
						MethodCallExpression result = new MethodCallExpression(ToMethodReference(target) ?? target);
						result.AddArguments(BuildArguments(invocation.ArgumentList));
						return result;
					}
				case SyntaxKind.ParenthesizedExpression:
					return new ParenthesizedExpression(BuildExpression(((ParenthesizedExpressionSyntax)syntax).Expression));
				case SyntaxKind.MeExpression:
					return new ThisReferenceExpression("Me", GetRange(syntax));
				case SyntaxKind.MyBaseExpression:
					return new BaseReferenceExpression("MyBase", GetRange(syntax));
				case SyntaxKind.MyClassExpression:
					return new MyClassExpression();
				case SyntaxKind.NotExpression:
					return new LogicalInversion(BuildExpression(((UnaryExpressionSyntax)syntax).Operand));
				case SyntaxKind.UnaryMinusExpression:
				case SyntaxKind.UnaryPlusExpression:
					{
						UnaryExpressionSyntax unary = (UnaryExpressionSyntax)syntax;
						return new UnaryOperatorExpression(syntax.IsKind(SyntaxKind.UnaryMinusExpression) ? UnaryOperatorType.UnaryNegation : UnaryOperatorType.UnaryPlus,
							BuildExpression(unary.Operand), false);
					}
				case SyntaxKind.AddressOfExpression:
					return new AddressOfExpression(BuildExpression(((UnaryExpressionSyntax)syntax).Operand));
				case SyntaxKind.AwaitExpression:
					return new AwaitExpression(BuildExpression(((AwaitExpressionSyntax)syntax).Expression));
				case SyntaxKind.ObjectCreationExpression:
					{
						ObjectCreationExpressionSyntax creation = (ObjectCreationExpressionSyntax)syntax;
						ObjectCreationExpression result = new ObjectCreationExpression(BuildType(creation.Type));
						result.AddArguments(BuildArguments(creation.ArgumentList));
						if (creation.Initializer != null)
							result.ObjectInitializer = Located(BuildObjectInitializer(creation.Initializer), creation.Initializer);
						return result;
					}
				case SyntaxKind.AnonymousObjectCreationExpression:
					{
						// New With {.X = 1}: a creation with no type name, its members an object initializer
						AnonymousObjectCreationExpressionSyntax creation = (AnonymousObjectCreationExpressionSyntax)syntax;
						return new ObjectCreationExpression { ObjectInitializer = Located(BuildObjectInitializer(creation.Initializer), creation.Initializer) };
					}
				case SyntaxKind.ArrayCreationExpression:
					{
						ArrayCreationExpressionSyntax creation = (ArrayCreationExpressionSyntax)syntax;
						List<Expression> dimensions = creation.ArrayBounds == null ? new List<Expression>() : BuildArguments(creation.ArrayBounds);
						return new ArrayCreateExpression(BuildType(creation.Type), dimensions, (ArrayInitializerExpression)BuildExpression(creation.Initializer));
					}
				case SyntaxKind.CollectionInitializer:
					{
						List<Expression> items = new List<Expression>();
						foreach (ExpressionSyntax item in ((CollectionInitializerSyntax)syntax).Initializers)
							items.Add(BuildExpression(item));
						return new ArrayInitializerExpression(items);
					}
				case SyntaxKind.CTypeExpression:
					{
						CastExpressionSyntax cast = (CastExpressionSyntax)syntax;
						return new CTypeExpression(BuildType(cast.Type), BuildExpression(cast.Expression));
					}
				case SyntaxKind.DirectCastExpression:
					{
						CastExpressionSyntax cast = (CastExpressionSyntax)syntax;
						return new DirectCastExpression(BuildType(cast.Type), BuildExpression(cast.Expression));
					}
				case SyntaxKind.TryCastExpression:
					{
						CastExpressionSyntax cast = (CastExpressionSyntax)syntax;
						return new ConditionalTypeCast(BuildExpression(cast.Expression), BuildType(cast.Type));
					}
				case SyntaxKind.PredefinedCastExpression:
					{
						PredefinedCastExpressionSyntax cast = (PredefinedCastExpressionSyntax)syntax;
						MethodCallExpression result = new MethodCallExpression(new MethodReferenceExpression(cast.Keyword.Text, GetRange(cast.Keyword)));
						result.AddArgument(BuildExpression(cast.Expression));
						return result;
					}
				case SyntaxKind.TypeOfIsExpression:
				case SyntaxKind.TypeOfIsNotExpression:
					{
						TypeOfExpressionSyntax typeOf = (TypeOfExpressionSyntax)syntax;
						Expression result = new TypeOfIsExpression(BuildExpression(typeOf.Expression), BuildType(typeOf.Type));
						if (syntax.IsKind(SyntaxKind.TypeOfIsNotExpression))
						{
							result.SetRange(GetRange(syntax));
							result = new LogicalInversion(result);
						}
						return result;
					}
				case SyntaxKind.GetTypeExpression:
					return new TypeOfExpression(BuildType(((GetTypeExpressionSyntax)syntax).Type));
				case SyntaxKind.TernaryConditionalExpression:
					{
						TernaryConditionalExpressionSyntax ternary = (TernaryConditionalExpressionSyntax)syntax;
						return new ConditionalExpression(BuildExpression(ternary.Condition), BuildExpression(ternary.WhenTrue), BuildExpression(ternary.WhenFalse));
					}
				case SyntaxKind.BinaryConditionalExpression:
					{
						BinaryConditionalExpressionSyntax binary = (BinaryConditionalExpressionSyntax)syntax;
						return new IfOperatorExpression(BuildExpression(binary.FirstExpression), BuildExpression(binary.SecondExpression));
					}
				case SyntaxKind.SingleLineFunctionLambdaExpression:
				case SyntaxKind.SingleLineSubLambdaExpression:
				case SyntaxKind.MultiLineFunctionLambdaExpression:
				case SyntaxKind.MultiLineSubLambdaExpression:
					return BuildLambda((LambdaExpressionSyntax)syntax);
			}
			BinaryExpressionSyntax binaryExpression = syntax as BinaryExpressionSyntax;
			if (binaryExpression != null)
				return BuildBinary(binaryExpression);
			// Expressions the model has no kind for (queries, XML literals with embedded expressions, interpolated strings):
			// their text, with the expressions they hold as parts.
			if (syntax.IsKind(SyntaxKind.InterpolatedStringExpression))
				return new PrimitiveExpression(syntax.ToString());
			// An XML literal with no embedded expression: its text, and its XML nodes read by the XML tree builder at their place
			if (syntax is XmlNodeSyntax && !syntax.DescendantNodes().OfType<XmlEmbeddedExpressionSyntax>().Any())
			{
				XmlExpression literal = new XmlExpression { Name = syntax.ToString() };
				SourcePoint start = GetPoint(syntax.SpanStart);
				new Xml.XmlTreeBuilder(new SourceTextMap(syntax.ToString(), start.Line, start.Offset), false).Build(literal);
				return literal;
			}
			ComplexExpression complex = new ComplexExpression();
			complex.Name = syntax.ToString();
			foreach (SyntaxNode child in syntax.ChildNodes())
				if (child is ExpressionSyntax)
					complex.AddExpression(BuildExpression((ExpressionSyntax)child));
			return complex;
		}
		/// <summary>With {.Name = value, Key .Id = 1} or From {1, 2}.</summary>
		ObjectInitializerExpression BuildObjectInitializer(ObjectCreationInitializerSyntax initializer)
		{
			List<Expression> items = new List<Expression>();
			ObjectCollectionInitializerSyntax collection = initializer as ObjectCollectionInitializerSyntax;
			if (collection != null)
			{
				foreach (ExpressionSyntax item in collection.Initializer.Initializers)
					items.Add(BuildExpression(item));
				return new ObjectCollectionInitializer(items);
			}
			foreach (FieldInitializerSyntax field in ((ObjectMemberInitializerSyntax)initializer).Initializers)
			{
				NamedFieldInitializerSyntax named = field as NamedFieldInitializerSyntax;
				// an anonymous type's member written with Key (its equality and hash code read it)
				bool isKey = field.KeyKeyword.RawKind != 0;
				if (named != null)
					items.Add(Located(new MemberInitializerExpression(named.Name.Identifier.ValueText, BuildExpression(named.Expression)) { IsKey = isKey }, named));
				else
				{
					Expression inferred = BuildExpression(((InferredFieldInitializerSyntax)field).Expression);
					if (inferred is ElementReferenceExpression)
						((ElementReferenceExpression)inferred).IsKey = isKey;
					items.Add(inferred);
				}
			}
			return new ObjectInitializerExpression(items);
		}
		Expression BuildBinary(BinaryExpressionSyntax syntax)
		{
			Expression left = BuildExpression(syntax.Left);
			Expression right = BuildExpression(syntax.Right);
			BinaryOperatorExpression result;
			switch (syntax.Kind())
			{
				case SyntaxKind.EqualsExpression: result = new RelationalOperation(left, RelationalOperator.Equality, right); break;
				case SyntaxKind.NotEqualsExpression: result = new RelationalOperation(left, RelationalOperator.Inequality, right); break;
				case SyntaxKind.LessThanExpression: result = new RelationalOperation(left, RelationalOperator.LessThan, right); break;
				case SyntaxKind.LessThanOrEqualExpression: result = new RelationalOperation(left, RelationalOperator.LessOrEqual, right); break;
				case SyntaxKind.GreaterThanExpression: result = new RelationalOperation(left, RelationalOperator.GreaterThan, right); break;
				case SyntaxKind.GreaterThanOrEqualExpression: result = new RelationalOperation(left, RelationalOperator.GreaterOrEqual, right); break;
				case SyntaxKind.AndAlsoExpression: result = new LogicalOperation(left, LogicalOperator.ShortCircuitAnd, right); break;
				case SyntaxKind.OrElseExpression: result = new LogicalOperation(left, LogicalOperator.ShortCircuitOr, right); break;
				case SyntaxKind.AndExpression: result = new LogicalOperation(left, LogicalOperator.And, right); break;
				case SyntaxKind.OrExpression: result = new LogicalOperation(left, LogicalOperator.Or, right); break;
				case SyntaxKind.ExclusiveOrExpression: result = new LogicalOperation(left, LogicalOperator.ExclusiveOr, right); break;
				case SyntaxKind.IsExpression: result = new Is(left, right); break;
				case SyntaxKind.IsNotExpression: result = new IsNot(left, right); break;
				case SyntaxKind.AddExpression: result = new BinaryOperatorExpression(left, BinaryOperatorType.Add, right); break;
				case SyntaxKind.SubtractExpression: result = new BinaryOperatorExpression(left, BinaryOperatorType.Subtract, right); break;
				case SyntaxKind.MultiplyExpression: result = new BinaryOperatorExpression(left, BinaryOperatorType.Multiply, right); break;
				case SyntaxKind.DivideExpression: result = new BinaryOperatorExpression(left, BinaryOperatorType.Divide, right); break;
				case SyntaxKind.IntegerDivideExpression: result = new BinaryOperatorExpression(left, BinaryOperatorType.IntegerDivision, right); break;
				case SyntaxKind.ModuloExpression: result = new BinaryOperatorExpression(left, BinaryOperatorType.Modulus, right); break;
				case SyntaxKind.ExponentiateExpression: result = new BinaryOperatorExpression(left, BinaryOperatorType.Exponentiation, right); break;
				case SyntaxKind.ConcatenateExpression: result = new BinaryOperatorExpression(left, BinaryOperatorType.Concatenation, right); break;
				case SyntaxKind.LeftShiftExpression: result = new BinaryOperatorExpression(left, BinaryOperatorType.ShiftLeft, right); break;
				case SyntaxKind.RightShiftExpression: result = new BinaryOperatorExpression(left, BinaryOperatorType.ShiftRight, right); break;
				case SyntaxKind.LikeExpression: result = new BinaryOperatorExpression(left, BinaryOperatorType.Like, right); break;
				default: result = new BinaryOperatorExpression(left, BinaryOperatorType.Unknown, right); break;
			}
			result.OperatorText = syntax.OperatorToken.Text;
			result.OperatorRange = GetRange(syntax.OperatorToken);
			return result;
		}
		LambdaExpression BuildLambda(LambdaExpressionSyntax syntax)
		{
			LambdaExpression result = syntax.SubOrFunctionHeader.SubOrFunctionKeyword.IsKind(SyntaxKind.FunctionKeyword) ? new LambdaFunctionExpression() : new LambdaExpression();
			result.AddParameters(BuildParameters(syntax.SubOrFunctionHeader.ParameterList));
			SingleLineLambdaExpressionSyntax single = syntax as SingleLineLambdaExpressionSyntax;
			MultiLineLambdaExpressionSyntax multi = syntax as MultiLineLambdaExpressionSyntax;
			if (single != null && single.Body is ExpressionSyntax)
				result.AddNode(BuildExpression((ExpressionSyntax)single.Body));
			else if (single != null)
				AddWithComments(result, single.Body, BuildStatement((StatementSyntax)single.Body));
			else
				AddStatements(result, multi.Statements);
			return result;
		}
		#endregion
	}
}
