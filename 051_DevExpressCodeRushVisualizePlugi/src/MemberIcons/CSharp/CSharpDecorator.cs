namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons.CSharp
{
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using DevExpress.CodeAnalysis;
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.CSharp;
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using Microsoft.CodeAnalysis.Text;

	/// <summary>
	/// The member icons of a C# document, as the Visual Basic decorator finds them: one per type and member declaration
	/// in the spans, of its kind and declared (or default) accessibility, placed where the declaration starts, with the
	/// member's location at its name.
	/// </summary>
	internal class CSharpDecorator : MemberIconDecorator
	{
		public override async Task<IReadOnlyList<MemberIconInfo>> GetInfos(Document document, IReadOnlyList<TextSpan> spans, CancellationToken cancellationToken)
		{
			if (document == null)
				return null;
			SyntaxNode rootNode = await document.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
			if (rootNode == null || cancellationToken.IsCancellationRequested)
				return null;

			var nodes = new HashSet<SyntaxNode>();
			for (int i = 0; i < spans.Count; i++)
				nodes.UnionWith(rootNode.DescendantNodesAndSelf(spans[i], IterateDescendants));

			var result = new List<MemberIconInfo>();
			SyntaxNodeFacts facts = LanguageFeatures.GetFeature<SyntaxNodeFacts>(LanguageNames.CSharp);
			foreach (SyntaxNode node in nodes)
			{
				if (cancellationToken.IsCancellationRequested)
					return null;
				if (!(node is MemberDeclarationSyntax member) || !IsSupportedNode(member))
					continue;
				IconKind iconKind = GetIconKind(member, GetAccessibility(member));
				if (iconKind == IconKind.None)
					continue;
				result.Add(new MemberIconInfo(iconKind, facts.GetPosition(member), GetLocation(member)));
			}
			return result.AsReadOnly();
		}

		/// <summary>Descends through namespaces and types only: members hold no declarations that get icons.</summary>
		static bool IterateDescendants(SyntaxNode node)
		{
			return node is CompilationUnitSyntax || node is BaseNamespaceDeclarationSyntax || node is TypeDeclarationSyntax;
		}

		static bool IsSupportedNode(MemberDeclarationSyntax node)
		{
			switch (node.Kind())
			{
				case SyntaxKind.ClassDeclaration:
				case SyntaxKind.StructDeclaration:
				case SyntaxKind.InterfaceDeclaration:
				case SyntaxKind.EnumDeclaration:
				case SyntaxKind.DelegateDeclaration:
				case SyntaxKind.MethodDeclaration:
				case SyntaxKind.ConstructorDeclaration:
				case SyntaxKind.OperatorDeclaration:
				case SyntaxKind.ConversionOperatorDeclaration:
				case SyntaxKind.PropertyDeclaration:
				case SyntaxKind.IndexerDeclaration:
				case SyntaxKind.EventDeclaration:
				case SyntaxKind.EventFieldDeclaration:
				case SyntaxKind.FieldDeclaration:
					return true;
			}
			return false;
		}

		static IconKind GetBaseIconKind(MemberDeclarationSyntax node)
		{
			switch (node.Kind())
			{
				case SyntaxKind.ClassDeclaration: return IconKind.Class;
				case SyntaxKind.StructDeclaration: return IconKind.Struct;
				case SyntaxKind.InterfaceDeclaration: return IconKind.Interface;
				case SyntaxKind.EnumDeclaration: return IconKind.Enum;
				case SyntaxKind.DelegateDeclaration: return IconKind.Delegate;
				case SyntaxKind.MethodDeclaration:
				case SyntaxKind.ConstructorDeclaration: return IconKind.Method;
				case SyntaxKind.OperatorDeclaration:
				case SyntaxKind.ConversionOperatorDeclaration: return IconKind.Operator;
				case SyntaxKind.PropertyDeclaration:
				case SyntaxKind.IndexerDeclaration: return IconKind.Property;
				case SyntaxKind.EventDeclaration:
				case SyntaxKind.EventFieldDeclaration: return IconKind.Event;
				case SyntaxKind.FieldDeclaration:
					return node.Modifiers.Any(SyntaxKind.ConstKeyword) ? IconKind.Constant : IconKind.Field;
			}
			return IconKind.None;
		}

		/// <summary>Each kind is followed by its protected (+1), private (+2) and internal (+3) icons; operators have one.</summary>
		static IconKind GetIconKind(MemberDeclarationSyntax node, Accessibility accessibility)
		{
			IconKind iconKind = GetBaseIconKind(node);
			if (iconKind == IconKind.Operator || iconKind == IconKind.None)
				return iconKind;
			switch (accessibility)
			{
				case Accessibility.Private:
					return iconKind + 2;
				case Accessibility.ProtectedAndInternal:
				case Accessibility.Protected:
				case Accessibility.ProtectedOrInternal:
					return iconKind + 1;
				case Accessibility.Internal:
					return iconKind + 3;
				default:
					return iconKind;
			}
		}

		/// <summary>
		/// The declared accessibility; without one, a type at namespace level is internal, and a type or member within a
		/// type is private, or public in an interface.
		/// </summary>
		static Accessibility GetAccessibility(MemberDeclarationSyntax node)
		{
			SyntaxTokenList modifiers = node.Modifiers;
			bool isPublic = false, isPrivate = false, isProtected = false, isInternal = false;
			foreach (SyntaxToken modifier in modifiers)
			{
				switch (modifier.Kind())
				{
					case SyntaxKind.PublicKeyword: isPublic = true; break;
					case SyntaxKind.PrivateKeyword: isPrivate = true; break;
					case SyntaxKind.ProtectedKeyword: isProtected = true; break;
					case SyntaxKind.InternalKeyword: isInternal = true; break;
				}
			}
			if (isPublic)
				return Accessibility.Public;
			if (isProtected && isInternal)
				return Accessibility.ProtectedOrInternal;
			if (isProtected && isPrivate)
				return Accessibility.ProtectedAndInternal;
			if (isProtected)
				return Accessibility.Protected;
			if (isInternal)
				return Accessibility.Internal;
			if (isPrivate)
				return Accessibility.Private;
			if (node.Parent is InterfaceDeclarationSyntax)
				return Accessibility.Public;
			return node.Parent is TypeDeclarationSyntax ? Accessibility.Private : Accessibility.Internal;
		}

		/// <summary>Where the member's name starts (the first variable's for a field); constructors and operators have their keyword.</summary>
		static int GetLocation(MemberDeclarationSyntax node)
		{
			switch (node)
			{
				case BaseTypeDeclarationSyntax type: return type.Identifier.SpanStart;
				case DelegateDeclarationSyntax d: return d.Identifier.SpanStart;
				case MethodDeclarationSyntax method: return method.Identifier.SpanStart;
				case ConstructorDeclarationSyntax constructor: return constructor.Identifier.SpanStart;
				case OperatorDeclarationSyntax op: return op.OperatorKeyword.SpanStart;
				case ConversionOperatorDeclarationSyntax conversion: return conversion.OperatorKeyword.SpanStart;
				case PropertyDeclarationSyntax property: return property.Identifier.SpanStart;
				case IndexerDeclarationSyntax indexer: return indexer.ThisKeyword.SpanStart;
				case EventDeclarationSyntax e: return e.Identifier.SpanStart;
				case BaseFieldDeclarationSyntax field: return field.Declaration.Variables.Span.Start;
			}
			return node.SpanStart;
		}
	}
}
