/*
 * Recognizes Color-typed members of System.Windows.SystemColors, such as ControlColor, and
 * rewrites them after a color change, mirroring the Media Colors provider. Names are stored
 * without their "Color" suffix, and lookups strip the suffix first, so "Control" and
 * "ControlColor" both match. ChangeColor writes a SystemColors member only when the dialog's name
 * is a known system color. Otherwise GenerateSimpleColor emits a Colors member, found by exact
 * ARGB match through SystemWindowsMediaColorsProvider.GetName, or a FromArgb/FromRgb call.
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
	class SystemWindowsSystemColorsProvider : BaseColorProvider
	{
		/// <summary>
		/// Maps suffix-less names of SystemColors' Color properties to ARGB values; it is built on
		/// first lookup and shared by all instances.
		/// </summary>
		static Dictionary<string, ArgbColor> namedColors;
		public SystemWindowsSystemColorsProvider()
			: base("System.Windows.SystemColors", "System.Windows.Media.Color")
		{
		}
		/// <summary>
		/// SystemColors members whose type isn't Color, such as brushes, are absent from the table,
		/// so they come back null.
		/// </summary>
		ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression)
		{
			ISymbol symbol = semantic.GetSymbolInfo(expression).Symbol;
			if (symbol == null) return null;
			if (symbol.Kind != SymbolKind.Field && symbol.Kind != SymbolKind.Property) return null;
			var type = symbol.ContainingType;
			if (type == null || type.Kind == SymbolKind.ErrorType)
				return null;
			if (GetFullName(type) != ContainingTypeName)
				return null;
			string val = expression.Identifier.ValueText;
			if (string.IsNullOrEmpty(val))
				return null;
			return GetColorFromName(val);
		}
		/// <summary>
		/// Strips a trailing "Color" before the lookup, e.g. "ControlColor" becomes "Control". A
		/// name without the suffix is looked up as is.
		/// </summary>
		ArgbColor GetColorFromName(string colorName)
		{
			if (colorName.EndsWith("Color"))
				colorName = colorName.Substring(0, colorName.Length - "Color".Length);
			if (namedColors == null)
			{
				namedColors = new Dictionary<string, ArgbColor>();
				foreach (var item in GetNamedColors())
				{
					var c = item.Color;
					namedColors[item.Name] = new ArgbColor(c.A, c.R, c.G, c.B);
				}
			}
			ArgbColor result;
			if (namedColors.TryGetValue(colorName, out result))
				return result;
			return null;
		}
		/// <summary>
		/// Joins the display parts up to the first "(", giving the text compared with
		/// ContainingTypeName.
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
		ColorInfo VisitIdentifierName(SemanticModel semantic, IdentifierNameSyntax node)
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
			if (node.Kind() == SyntaxKind.IdentifierName)
				return VisitIdentifierName(semantic, node as IdentifierNameSyntax);
			return null;
		}
		/// <summary>
		/// Returns the suffix-less name of the first SystemColors property, in reflection order,
		/// with the exact same ARGB value, or an empty string when none matches.
		/// </summary>
		string GetName(ArgbColor color)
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
		/// Drops the last five characters, the "Color" suffix, from each Color-typed property name.
		/// </summary>
		IEnumerable<NamedColorInfo> GetNamedColors()
		{
			System.Reflection.PropertyInfo[] properties = typeof(System.Windows.SystemColors).GetProperties();
			foreach (var item in properties)
			{
				if (item.PropertyType == typeof(Color))
				{
					yield return new NamedColorInfo() { Color = (Color)item.GetValue(null), Name = item.Name.Substring(0, item.Name.Length - "Color".Length) };
				}
			}
		}
		/// <summary>
		/// Unlike the Media provider, this falls back to no ARGB name search: only a dialog
		/// ColorName that matches a system color keeps a SystemColors member. Any other choice goes
		/// to GenerateSimpleColor.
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
			// The existing qualifier (e.g. SystemColors) is reused only when target is the
			// right-hand side of the access.
			var qualifier = maes != null && maes.Name == target ? maes.Expression : null;

			// Widens the replaced range by up to two enclosing invocations; a member used on the
			// color stays.
			if (container.Parent is InvocationExpressionSyntax)
			{
				container = container.Parent;
				if (container.Parent is InvocationExpressionSyntax)
					container = container.Parent;
			}
			// Tracking lets GetCurrentNode find container inside the new tree returned by
			// TrackNodes.
			root = root.TrackNodes(target, container);
			string colorName = newColor.ColorName;
			SyntaxNode newColorExpressionSyntax = null;

			if (IsValidNamedColor(colorName))
			{
				// Table names lack the suffix, so it is appended here to form the real member,
				// e.g. "Window" becomes "WindowColor".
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
			newColorExpressionSyntax = newColorExpressionSyntax.WithLeadingTrivia(container.GetLeadingTrivia()).WithTrailingTrivia(container.GetTrailingTrivia());
			return root.ReplaceNode(root.GetCurrentNode(container), newColorExpressionSyntax);
		}
		/// <summary>
		/// An exact named match is written as a member of System.Windows.Media.Colors, not
		/// SystemColors. Other colors become FromArgb/FromRgb on the expression's type.
		/// </summary>
		SyntaxNode GenerateSimpleColor(Document document, ColorInfo colorInfo, ColorDialogResult newColor)
		{
			SyntaxNode result;
			if (!document.TryGetSyntaxRoot(out result))
				return null;
			SyntaxNode root = result;
			var target = root.FindNode(colorInfo.ContainingTypeReferenceSpan);
			// Climbs through the member accesses that name the color, so the full name is replaced.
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
			// Uses Colors names, e.g. Red, rather than system color names.
			string colorName = SystemWindowsMediaColorsProvider.GetName(newColor.Color);
			if (string.IsNullOrEmpty(colorName))
			{
				var arguments = SystemDrawingColorProvider.GetArguments(newColor.Color);
				string method = "FromArgb";
				if (arguments.Arguments.Count == 3)
					method = "FromRgb";
				newColorExpressionSyntax = SystemDrawingColorProvider.GetInvocation(qualifier, arguments, method);
			}
			else
			{
				// Colors is resolved from the assembly that contains the expression's type; if it
				// can't be found, the original root is returned.
				var assembly = type.ContainingAssembly;
				if (assembly == null)
					return result;
				var colors = assembly.GetTypeByMetadataName("System.Windows.Media.Colors");
				if (colors == null)
					return result;
				qualifier = SyntaxFactory.ParseExpression(colors.ToMinimalDisplayString(semantic, colorInfo.ContainingTypeReferenceSpan.Start));
				newColorExpressionSyntax = GetMemberAccess(qualifier, colorName);
			}
			// Carries over the surrounding whitespace and comments.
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
