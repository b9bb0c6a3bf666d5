/*
 * Finds which Visual Basic declarations in the given text spans get a member icon, and works out
 * that icon and its positions. GetInfos gets the syntax root and gathers declaration nodes from
 * every span, using a filter that stops descending at member-level nodes. For each supported node
 * it asks three stateless visitors for the node's accessibility, its base icon kind and the start
 * of its name token. GetIconKind then shifts the base kind by accessibility. A null document, a
 * missing root or cancellation yields null instead of a list.
 */
namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons.VisualBasic
{
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.VisualBasic;
	using Microsoft.CodeAnalysis.VisualBasic.Syntax;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using DevExpress.CodeAnalysis;
	using DevExpress.CodeRush.VisualizePlugins.MemberIcons.Options;
	using Microsoft.CodeAnalysis.Text;

	/// <summary>
	/// Returns a declaration's accessibility: explicit access modifiers win, otherwise the Visual
	/// Basic default for that kind of declaration and its container applies.
	/// </summary>
	internal sealed class AccessibilityVisitor : VisualBasicSyntaxVisitor<Accessibility>
	{
		/// <summary>
		/// Scans modifiers in order, and Public or Private returns at once. Protected and Friend
		/// together give ProtectedOrInternal whichever comes first, and one alone gives Protected
		/// or Internal. No access keyword gives NotApplicable, which every caller reads as "apply
		/// the default". Example: "Protected Friend Sub" sets hasProtected, then Friend sees it and
		/// returns ProtectedOrInternal; "Shared Function" sets nothing and returns NotApplicable.
		/// </summary>
		private Accessibility GetAccessibility(SyntaxTokenList modifiers)
		{
			int count = modifiers.Count;
			if (count == 0) return Accessibility.NotApplicable;
			bool hasProtected = false, hasFriend = false;
			for (int i = 0; i < count; i++)
			{
				switch (modifiers[i].Kind())
				{
					case SyntaxKind.PropertyKeyword:
						break;
					case SyntaxKind.PublicKeyword:
						return Accessibility.Public;
					case SyntaxKind.PrivateKeyword:
						return Accessibility.Private;
					case SyntaxKind.ProtectedKeyword:
						hasProtected = true;
						if (hasFriend) return Accessibility.ProtectedOrInternal;
						break;
					case SyntaxKind.FriendKeyword:
						hasFriend = true;
						if (hasProtected) return Accessibility.ProtectedOrInternal;
						break;
				}
			}
			if (hasProtected) return Accessibility.Protected;
			if (hasFriend) return Accessibility.Internal;
			return Accessibility.NotApplicable;
		}

		/// <summary>
		/// A type nested in a module, class, interface or structure defaults to Public. Any other
		/// parent, such as a namespace block or the compilation unit, gives Internal (Friend).
		/// </summary>
		private Accessibility VisitTypeBlock(TypeBlockSyntax node)
		{
			Accessibility accessibility = GetAccessibility(node.BlockStatement.Modifiers);
			if (accessibility != Accessibility.NotApplicable) return accessibility;

			switch (node.Parent.Kind())
			{
				case SyntaxKind.ModuleBlock:
				case SyntaxKind.ClassBlock:
				case SyntaxKind.InterfaceBlock:
				case SyntaxKind.StructureBlock:
					return Accessibility.Public;
			}
			return Accessibility.Internal;
		}

		public override Accessibility VisitClassBlock(ClassBlockSyntax node) => VisitTypeBlock(node);

		public override Accessibility VisitInterfaceBlock(InterfaceBlockSyntax node) => VisitTypeBlock(node);

		public override Accessibility VisitStructureBlock(StructureBlockSyntax node) => VisitTypeBlock(node);

		public override Accessibility VisitModuleBlock(ModuleBlockSyntax node) => VisitTypeBlock(node);

		/// <summary>
		/// Enums use the same container rule as other types, but their modifiers sit on
		/// EnumStatement.
		/// </summary>
		public override Accessibility VisitEnumBlock(EnumBlockSyntax node)
		{
			Accessibility accessibility = GetAccessibility(node.EnumStatement.Modifiers);
			if (accessibility != Accessibility.NotApplicable) return accessibility;

			switch (node.Parent.Kind())
			{
				case SyntaxKind.ClassBlock:
				case SyntaxKind.InterfaceBlock:
				case SyntaxKind.StructureBlock:
				case SyntaxKind.ModuleBlock:
					return Accessibility.Public;
			}
			return Accessibility.Internal;
		}

		/// <summary>
		/// Blocks forward to their header statement, so a method with a body and a body-less
		/// statement, as in an interface, share one rule.
		/// </summary>
		public override Accessibility VisitMethodBlock(MethodBlockSyntax node) => VisitMethodStatement(node.SubOrFunctionStatement);

		/// <summary>
		/// Methods with no access keyword default to Public.
		/// </summary>
		public override Accessibility VisitMethodStatement(MethodStatementSyntax node)
		{
			Accessibility accessibility = GetAccessibility(node.Modifiers);
			if (accessibility != Accessibility.NotApplicable) return accessibility;
			return Accessibility.Public;
		}

		public override Accessibility VisitEventBlock(EventBlockSyntax node) => VisitEventStatement(node.EventStatement);

		public override Accessibility VisitEventStatement(EventStatementSyntax node)
		{
			Accessibility accessibility = GetAccessibility(node.Modifiers);
			if (accessibility != Accessibility.NotApplicable) return accessibility;
			return Accessibility.Public;
		}

		public override Accessibility VisitFieldDeclaration(FieldDeclarationSyntax node)
		{
			Accessibility accessibility = GetAccessibility(node.Modifiers);
			if (accessibility != Accessibility.NotApplicable) return accessibility;
			// A field with no access keyword, such as one declared with Dim, defaults to Private,
			// or to Public inside a Structure.
			if (node.Parent != null && node.Parent.Kind() == SyntaxKind.StructureBlock)
				return Accessibility.Public;
			return Accessibility.Private;
		}

		public override Accessibility VisitPropertyBlock(PropertyBlockSyntax node) => VisitPropertyStatement(node.PropertyStatement);

		public override Accessibility VisitPropertyStatement(PropertyStatementSyntax node)
		{
			Accessibility accessibility = GetAccessibility(node.Modifiers);
			if (accessibility != Accessibility.NotApplicable) return accessibility;
			return Accessibility.Public;
		}

		public override Accessibility VisitOperatorBlock(OperatorBlockSyntax node) => VisitOperatorStatement(node.OperatorStatement);

		public override Accessibility VisitOperatorStatement(OperatorStatementSyntax node)
		{
			Accessibility accessibility = GetAccessibility(node.Modifiers);
			if (accessibility != Accessibility.NotApplicable) return accessibility;
			return Accessibility.Public;
		}

		/// <summary>
		/// Delegates are bare statements placed directly in a container, so they follow the same
		/// nested-or-not rule as types.
		/// </summary>
		public override Accessibility VisitDelegateStatement(DelegateStatementSyntax node)
		{
			Accessibility accessibility = GetAccessibility(node.Modifiers);
			if (accessibility != Accessibility.NotApplicable) return accessibility;

			switch (node.Parent.Kind())
			{
				case SyntaxKind.ModuleBlock:
				case SyntaxKind.ClassBlock:
				case SyntaxKind.InterfaceBlock:
				case SyntaxKind.StructureBlock:
					return Accessibility.Public;
			}
			return Accessibility.Internal;
		}

		public override Accessibility VisitConstructorBlock(ConstructorBlockSyntax node) => VisitSubNewStatement(node.SubNewStatement);

		/// <summary>
		/// Constructors with no access keyword default to Public.
		/// </summary>
		public override Accessibility VisitSubNewStatement(SubNewStatementSyntax node)
		{
			Accessibility accessibility = GetAccessibility(node.Modifiers);
			if (accessibility != Accessibility.NotApplicable) return accessibility;
			return Accessibility.Public;
		}
	}

	/// <summary>
	/// Maps each declaration node to its base icon kind, before any accessibility offset.
	/// Constructors share Method. Node kinds not overridden here fall back to the visitor default,
	/// default(IconKind).
	/// </summary>
	internal sealed class IconKindVisitor : VisualBasicSyntaxVisitor<IconKind>
	{
		public override IconKind VisitClassBlock(ClassBlockSyntax node) => IconKind.Class;

		public override IconKind VisitInterfaceBlock(InterfaceBlockSyntax node) => IconKind.Interface;

		public override IconKind VisitStructureBlock(StructureBlockSyntax node) => IconKind.Struct;

		public override IconKind VisitModuleBlock(ModuleBlockSyntax node) => IconKind.Module;

		public override IconKind VisitEnumBlock(EnumBlockSyntax node) => IconKind.Enum;

		public override IconKind VisitMethodBlock(MethodBlockSyntax node) => IconKind.Method;

		public override IconKind VisitMethodStatement(MethodStatementSyntax node) => IconKind.Method;

		public override IconKind VisitEventBlock(EventBlockSyntax node) => IconKind.Event;

		public override IconKind VisitEventStatement(EventStatementSyntax node) => IconKind.Event;

		public override IconKind VisitFieldDeclaration(FieldDeclarationSyntax node) => IconKind.Field;

		public override IconKind VisitPropertyBlock(PropertyBlockSyntax node) => IconKind.Property;

		public override IconKind VisitPropertyStatement(PropertyStatementSyntax node) => IconKind.Property;

		public override IconKind VisitOperatorBlock(OperatorBlockSyntax node) => IconKind.Operator;

		public override IconKind VisitOperatorStatement(OperatorStatementSyntax node) => IconKind.Operator;

		public override IconKind VisitDelegateStatement(DelegateStatementSyntax node) => IconKind.Delegate;

		public override IconKind VisitConstructorBlock(ConstructorBlockSyntax node) => IconKind.Method;

		public override IconKind VisitSubNewStatement(SubNewStatementSyntax node) => IconKind.Method;
	}

	/// <summary>
	/// Returns the absolute text position of the token that names a declaration. Most kinds use the
	/// identifier; operators use the Operator keyword and constructors the New keyword.
	/// </summary>
	internal sealed class LocationVisitor : VisualBasicSyntaxVisitor<int>
	{
		private int VisitTypeDeclaration(TypeBlockSyntax node) => node.BlockStatement.Identifier.SpanStart;

		public override int VisitClassBlock(ClassBlockSyntax node) => VisitTypeDeclaration(node);

		public override int VisitInterfaceBlock(InterfaceBlockSyntax node) => VisitTypeDeclaration(node);

		public override int VisitModuleBlock(ModuleBlockSyntax node) => VisitTypeDeclaration(node);

		public override int VisitStructureBlock(StructureBlockSyntax node) => VisitTypeDeclaration(node);

		public override int VisitEnumBlock(EnumBlockSyntax node) => node.EnumStatement.Identifier.SpanStart;

		public override int VisitMethodBlock(MethodBlockSyntax node) => node.SubOrFunctionStatement.Identifier.SpanStart;

		public override int VisitMethodStatement(MethodStatementSyntax node) => node.Identifier.SpanStart;

		public override int VisitEventBlock(EventBlockSyntax node) => VisitEventStatement(node.EventStatement);

		public override int VisitEventStatement(EventStatementSyntax node) => node.Identifier.SpanStart;

		/// <summary>
		/// Uses the start of the whole declarator list, so "Dim a, b As Integer" yields one
		/// position, at "a".
		/// </summary>
		public override int VisitFieldDeclaration(FieldDeclarationSyntax node) => node.Declarators.Span.Start;

		public override int VisitPropertyBlock(PropertyBlockSyntax node) => VisitPropertyStatement(node.PropertyStatement);

		public override int VisitPropertyStatement(PropertyStatementSyntax node) => node.Identifier.SpanStart;

		public override int VisitOperatorBlock(OperatorBlockSyntax node) => VisitOperatorStatement(node.OperatorStatement);

		public override int VisitOperatorStatement(OperatorStatementSyntax node) => node.OperatorKeyword.SpanStart;

		public override int VisitDelegateStatement(DelegateStatementSyntax node) => node.Identifier.SpanStart;

		public override int VisitConstructorBlock(ConstructorBlockSyntax node) => VisitSubNewStatement(node.SubNewStatement);

		public override int VisitSubNewStatement(SubNewStatementSyntax node) => node.NewKeyword.SpanStart;
	}

	/// <summary>
	/// The three visitors have no fields, so the single instances created here serve every GetInfos
	/// call.
	/// </summary>
	internal class VisualBasicDecorator : MemberIconDecorator
	{
		private LocationVisitor locationVisitor;
		private AccessibilityVisitor accessibilityVisitor;
		private IconKindVisitor iconKindVisitor;

		public VisualBasicDecorator()
		{
			locationVisitor = new LocationVisitor();
			accessibilityVisitor = new AccessibilityVisitor();
			iconKindVisitor = new IconKindVisitor();
		}

		public override async Task<IReadOnlyList<MemberIconInfo>> GetInfos(Microsoft.CodeAnalysis.Document document, IReadOnlyList<TextSpan> spans, CancellationToken cancellationToken)
		{
			if (document == null)
				return null;
			// ConfigureAwait(false) lets the rest of the method continue off the caller's context.
			SyntaxNode rootNode = await document.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
			if (rootNode == null || cancellationToken.IsCancellationRequested)
				return null;

			//... pick up declaration nodes
			int spanCount = spans.Count;
			// Spans may overlap, so one node can be found from several of them; the set keeps each
			// node once. The result follows set enumeration order, which is not document order.
			var nodes = new HashSet<SyntaxNode>();
			for (int i = 0; i < spanCount; i++)
			{
				// Yields every node intersecting the span, but only descends into children where
				// IterateDescendants returns true. A node that stops descent is still yielded
				// itself.
				var foundNodes = rootNode.DescendantNodesAndSelf(spans[i], IterateDescendants);
				nodes.UnionWith(foundNodes);
			}

			var result = new List<MemberIconInfo>();

			foreach (SyntaxNode node in nodes)
			{
				// Checked per node, so a cancelled call returns null rather than a partial list.
				if (cancellationToken.IsCancellationRequested)
					return null;
				SyntaxKind kind = node.Kind();
				if (IsSupportedNode(kind))
				{
					var vbNode = node as VisualBasicSyntaxNode;
					Accessibility accessibility = vbNode.Accept(accessibilityVisitor);
					// A kind of None means the node gets no icon and is skipped.
					IconKind iconKind = GetIconKind(vbNode, accessibility);
					if (iconKind != IconKind.None)
					{
						// Position comes from the Visual Basic SyntaxNodeFacts feature, while the
						// nameplate is the name-token start from locationVisitor.
						int position = LanguageFeatures.GetFeature<SyntaxNodeFacts>("Visual Basic").GetPosition(vbNode);
						int nameplate = vbNode.Accept(locationVisitor);
						MemberIconInfo info = new MemberIconInfo(iconKind, position, nameplate);
						result.Add(info);
					}
				}
			}
			return result.AsReadOnly();
		}

		/// <summary>
		/// The arithmetic relies on IconKind listing each base kind followed by its protected,
		/// private and internal forms at offsets 1, 2 and 3. Operator and None have no such forms
		/// and are returned unchanged. Public and NotApplicable keep the base kind. Example: a
		/// Friend class gives Class + 3, and a Private field gives Field + 2.
		/// </summary>
		private IconKind GetIconKind(VisualBasicSyntaxNode node, Accessibility accessibility)
		{
			IconKind iconKind = node.Accept(iconKindVisitor);
			if (iconKind  == IconKind.Operator || iconKind  == IconKind.None)
				return iconKind ;
			switch (accessibility)
			{
				case Accessibility.Private:
					return iconKind  + 2;
				case Accessibility.ProtectedAndInternal:
				case Accessibility.Protected:
				case Accessibility.ProtectedOrInternal:
					return iconKind  + 1;
				case Accessibility.Internal:
					return iconKind  + 3;
				default:
					return iconKind ;
			}
		}

		/// <summary>
		/// Descent stops at imports, enums, member blocks, delegates, events and fields, so enum
		/// members and anything inside a member body are never reached. A Sub block's own
		/// SubStatement is not yielded, so a method is reported once, through its block. Namespace
		/// and type blocks return true, so nested types are still found.
		/// </summary>
		private bool IterateDescendants(SyntaxNode node)
		{
			switch (node.Kind())
			{
				case SyntaxKind.ImportsStatement:
				case SyntaxKind.EnumBlock:
				case SyntaxKind.SubBlock:
				case SyntaxKind.FunctionBlock:
				case SyntaxKind.ConstructorBlock:
				case SyntaxKind.OperatorBlock:
				case SyntaxKind.PropertyBlock:
				case SyntaxKind.EventBlock:
				case SyntaxKind.DelegateSubStatement:
				case SyntaxKind.DelegateFunctionStatement:
				case SyntaxKind.EventStatement:
				case SyntaxKind.FieldDeclaration:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Statement kinds are listed next to block kinds because body-less declarations, such as
		/// interface members and delegates, appear only as bare statements.
		/// </summary>
		private bool IsSupportedNode(SyntaxKind kind)
		{
			switch (kind)
			{
				case SyntaxKind.ModuleBlock:
				case SyntaxKind.StructureBlock:
				case SyntaxKind.InterfaceBlock:
				case SyntaxKind.ClassBlock:
				case SyntaxKind.EnumBlock:
				case SyntaxKind.SubBlock:
				case SyntaxKind.FunctionBlock:
				case SyntaxKind.ConstructorBlock:
				case SyntaxKind.OperatorBlock:
				case SyntaxKind.PropertyBlock:
				case SyntaxKind.EventBlock:
				case SyntaxKind.SubStatement:
				case SyntaxKind.FunctionStatement:
				case SyntaxKind.SubNewStatement:
				case SyntaxKind.DelegateSubStatement:
				case SyntaxKind.DelegateFunctionStatement:
				case SyntaxKind.EventStatement:
				case SyntaxKind.OperatorStatement:
				case SyntaxKind.PropertyStatement:
				case SyntaxKind.FieldDeclaration:
					return true;
			}
			return false;
		}
	}
}
