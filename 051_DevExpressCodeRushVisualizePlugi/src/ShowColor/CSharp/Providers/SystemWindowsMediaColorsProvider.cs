/*
 * Finds references to named members of System.Windows.Media.Colors in C# code and rewrites them
 * when a new color is picked. GetColor accepts only identifier nodes. Evaluate binds the
 * identifier, checks that its containing type's display name equals the base's ContainingTypeName,
 * and looks the identifier up in a name-to-ARGB table built by reflection over Colors. ChangeColor
 * hands off to GetRoot. GetRoot replaces the reference with a Colors member or a SystemColors
 * member, or passes it to GenerateSimpleColor, which emits a FromArgb/FromRgb call. GetName is
 * internal static and is also used by the SystemColors provider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Media;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.CSharp.Providers
{
	[Export(typeof(ColorProvider))]
	sealed class SystemWindowsMediaColorsProvider : BaseColorProvider
	{
		/// <summary>
		/// Maps each Color-typed static property name of Colors to its ARGB value; GetColorFromName
		/// builds it on first use, and every instance shares it.
		/// </summary>
		static Dictionary<string, ArgbColor> knownColors;
		public SystemWindowsMediaColorsProvider()
			: base("System.Windows.Media.Colors", "System.Windows.Media.Color")
		{
		}
		/// <summary>
		/// Returns true only when the name binds to exactly the given type symbol; a null name
		/// gives false.
		/// </summary>
		bool IsColorTypeReference(SemanticModel semantic, SimpleNameSyntax name, ITypeSymbol type)
		{
			if (name == null)
				return false;
			ISymbol symbol = semantic.GetSymbolInfo(name).Symbol;
			return type.Equals(symbol);
		}
		ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression)
		{
			ISymbol symbol = semantic.GetSymbolInfo(expression).Symbol;
			if (symbol == null) return null;
			// Only fields and properties qualify, so a method or local that happens to share a
			// color's name is skipped.
			if (symbol.Kind != SymbolKind.Field && symbol.Kind != SymbolKind.Property) return null;
			var type = symbol.ContainingType;
			if (type == null || type.Kind == SymbolKind.ErrorType)
				return null;
			// Compares display text, so a user type named Colors in another namespace does not
			// match "System.Windows.Media.Colors".
			if (GetFullName(type) != ContainingTypeName)
				return null;
			return GetColorFromName(expression.Identifier.ValueText);
		}
		/// <summary>
		/// Concatenates the symbol's display parts up to the first "(", so any parameter list in
		/// the display text is cut off.
		/// </summary>
		static string GetFullName(ISymbol symbol)
		{
			var parts = symbol.ToDisplayParts();
			var sb = new System.Text.StringBuilder(parts.Length);
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i].ToString();
				if (part == "(")
					break;
				sb.Append(part);
			}
			return sb.ToString();
		}
		/// <summary>
		/// The ColorInfo span covers only the identifier, e.g. Red in Colors.Red, not its
		/// qualifier.
		/// </summary>
		public ColorInfo VisitIdentifierName(SemanticModel semantic, IdentifierNameSyntax node)
		{
			ArgbColor value = Evaluate(semantic, node);
			if (value == null)
				return null;
			var symblol = semantic.GetSymbolInfo(node).Symbol;
			if (symblol == null)
				return null;
			var type = symblol.ContainingType;
			if (type == null || type.Kind == SymbolKind.ErrorType)
				return null;
			var span = node.Span;
			return new ColorInfo(value, span, Name);
		}
		public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node)
		{
			if (node == null)
				return null;
			// A member access node such as Colors.Red yields null here; only its Name node is
			// recognized.
			if (node.Kind() == SyntaxKind.IdentifierName)
				return VisitIdentifierName(semantic, node as IdentifierNameSyntax);
			return null;
		}
		/// <summary>
		/// Searches linearly for an exact ARGB match over the Colors properties in reflection order
		/// and returns the first name found, or an empty string when nothing matches.
		/// </summary>
		internal static string GetName(ArgbColor color)
		{
			foreach (var item in GetNamedColors())
			{
				var c = item.Color;
				if (color.Alpha == c.A && color.Red == c.R && color.Green == c.G && color.Blue == c.B)
				{
					return item.Name;
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// Lazy enumeration: every pass reads each static property again through reflection, and
		/// non-Color properties are skipped.
		/// </summary>
		static System.Collections.Generic.IEnumerable<NamedColorInfo> GetNamedColors()
		{
			System.Reflection.PropertyInfo[] properties = typeof(Colors).GetProperties();
			foreach (var item in properties)
			{
				if (item.PropertyType == typeof(Color))
				{
					yield return new NamedColorInfo() { Color = (Color)item.GetValue(null), Name = item.Name };
				}
			}
		}
		/// <summary>
		/// When two names share one value, the later property overwrites the earlier one, so the
		/// dictionary keeps the last name per color; GetName keeps the first.
		/// </summary>
		internal static Dictionary<Color, string> GetNamedColorsDict()
		{

			var result = new Dictionary<Color, string>();
			var properties = typeof(Colors).GetProperties();
			foreach (var item in properties)
			{
				if (item.PropertyType == typeof(Color))
				{
					result[(Color)item.GetValue(null)] = item.Name;
				}
			}
			return result;
		}
		/// <summary>
		/// Uses the default string comparer, so the lookup is case-sensitive: "Red" resolves, but
		/// "red" returns null.
		/// </summary>
		static ArgbColor GetColorFromName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			if (knownColors == null)
				knownColors = GetNamedColors().ToDictionary((e) => e.Name, (e) => new ArgbColor(e.Color.A, e.Color.R, e.Color.G, e.Color.B));
			ArgbColor result;
			if (knownColors.TryGetValue(name, out result))
				return result;
			return null;
		}
		/// <summary>
		/// Tries three replacements in order: a Colors member that keeps the existing qualifier,
		/// then a SystemColors member, then GenerateSimpleColor. The root comes back unchanged when
		/// the stored span doesn't hold an identifier.
		/// </summary>
		SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ColorDialogResult newColor)
		{
			SyntaxNode result;
			if (!doc.TryGetSyntaxRoot(out result))
				return null;
			SyntaxNode root = result;
			var target = root.FindNode(colorInfo.ContainingTypeReferenceSpan);
			if (!(target is Microsoft.CodeAnalysis.CSharp.Syntax.IdentifierNameSyntax))
				return root;
			var maes = target.Parent as MemberAccessExpressionSyntax;
			var container = (SyntaxNode)maes ?? target;
			// The qualifier is kept only when target is the right-hand name, e.g. Colors in
			// Colors.Red; a bare Red produces a bare replacement.
			var qualifier = maes != null && maes.Name == target ? maes.Expression : null;

			// Widens the replaced range to an enclosing invocation, at most two levels; a member
			// used on the color, e.g. Colors.Red.ToString(), stays.
			if (container.Parent is InvocationExpressionSyntax)
			{
				container = container.Parent;
				if (container.Parent is InvocationExpressionSyntax)
					container = container.Parent;
			}
			// TrackNodes returns a new tree, so GetCurrentNode is what locates container inside it
			// for the replacement.
			root = root.TrackNodes(target, container);
			string colorName = newColor.ColorName;
			// Without a name from the dialog, an exact ARGB match in Colors is used instead.
			if (string.IsNullOrEmpty(colorName))
				colorName = GetName(newColor.Color);
			SyntaxNode newColorExpressionSyntax = null;

			if (IsValidNamedColor(colorName))
			{
				newColorExpressionSyntax = GetMemberAccess(qualifier, colorName);
			}
			else if (IsValidSystemColor(colorName))
			{
				var semanticModel = doc.GetSemanticModelSync();
				if (semanticModel == null)
					return result;
				var colorType2 = semanticModel.FindTypeDeclarationByName("System.Windows.SystemColors");
				if (colorType2 == null)
					return result;
				// Uses the shortest name for SystemColors that is valid at the target position as
				// the new qualifier.
				qualifier = SyntaxFactory.ParseExpression(colorType2.ToMinimalDisplayString(semanticModel, target.SpanStart));
				// SystemColors color properties carry the suffix, e.g. "Control" becomes
				// "ControlColor".
				if (!colorName.EndsWith("Color"))
					colorName += "Color";
				newColorExpressionSyntax = GetMemberAccess(qualifier, colorName);
			}
			else
			{
				return GenerateSimpleColor(doc, colorInfo, newColor);
			}
			if (newColorExpressionSyntax == null || container == null)
				return result;
			// Copying the trivia keeps the whitespace and comments around the old expression.
			newColorExpressionSyntax = newColorExpressionSyntax.WithLeadingTrivia(container.GetLeadingTrivia()).WithTrailingTrivia(container.GetTrailingTrivia());
			return root.ReplaceNode(root.GetCurrentNode(container), newColorExpressionSyntax);
		}
		/// <summary>
		/// Appends the suffix before the reflection lookup, e.g. "Window" checks for a WindowColor
		/// property.
		/// </summary>
		bool IsValidSystemColor(string colorName)
		{
			if (!colorName.EndsWith("Color"))
				colorName += "Color";
			return typeof(System.Windows.SystemColors).GetProperty(colorName) != null;
		}
		/// <summary>
		/// Replaces the whole qualified expression. The qualifier is the shortest display name of
		/// the expression's own type at that position. A color without a Colors name becomes a
		/// factory call on that type.
		/// </summary>
		SyntaxNode GenerateSimpleColor(Document document, ColorInfo colorInfo, ColorDialogResult newColor)
		{
			SyntaxNode result;
			if (!document.TryGetSyntaxRoot(out result))
				return null;
			SyntaxNode root = result;
			var target = root.FindNode(colorInfo.ContainingTypeReferenceSpan);

			// Climbs through the member accesses that name the color, so the whole qualified name
			// is replaced, not just the last name.
			while (target.Parent is MemberAccessExpressionSyntax && ((MemberAccessExpressionSyntax)target.Parent).Name == target)
			{
				target = target.Parent;
			}
			ExpressionSyntax mae = target as ExpressionSyntax;

			var semantic = document.GetSemanticModelAsync().WaitForResult();
			if (semantic == null)
				return null;

			var ti = semantic.GetTypeInfo(mae);

			var type = ti.Type;
			if (type == null)
				return null;

			ExpressionSyntax qualifier = SyntaxFactory.ParseExpression(type.ToMinimalDisplayString(semantic, colorInfo.ContainingTypeReferenceSpan.Start));
			SyntaxNode newColorExpressionSyntax;
			string colorName = GetName(newColor.Color);
			if (string.IsNullOrEmpty(colorName))
			{
				var arguments = SystemDrawingColorProvider.GetArguments(newColor.Color);
				string method = "FromArgb";
				// GetArguments decides the argument count; three arguments select FromRgb, any
				// other count keeps FromArgb.
				if (arguments.Arguments.Count == 3)
					method = "FromRgb";
				newColorExpressionSyntax = SystemDrawingColorProvider.GetInvocation(qualifier, arguments, method);
			}
			else
			{
				newColorExpressionSyntax = GetMemberAccess(qualifier, colorName);
			}
			newColorExpressionSyntax = newColorExpressionSyntax.WithLeadingTrivia(mae.GetLeadingTrivia()).WithTrailingTrivia(mae.GetTrailingTrivia());
			var newRoot = root.ReplaceNode(mae, newColorExpressionSyntax);
			return newRoot;

		}
		bool IsValidNamedColor(string colorName)
		{
			if (string.IsNullOrEmpty(colorName))
				return false;
			return GetColorFromName(colorName) != null;
		}
		SyntaxNode GetMemberAccess(ExpressionSyntax qualifier, string colorName)
		{
			if (qualifier != null)
				return SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, qualifier, SyntaxFactory.IdentifierName(colorName));
			return SyntaxFactory.IdentifierName(colorName);
		}

		/// <summary>
		/// Returns the rewritten root, the unchanged root, or null when no syntax tree is
		/// available.
		/// </summary>
		public override SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor)
		{
			return GetRoot(doc, colorInfo, newColor);

		}

		class NamedColorInfo
		{
			public Color Color { get; set; }
			public string Name { get; set; }
		}
	}

}
