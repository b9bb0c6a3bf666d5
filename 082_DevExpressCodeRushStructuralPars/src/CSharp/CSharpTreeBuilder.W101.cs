using DevExpress.CodeRush.StructuralParser;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	partial class CSharpTreeBuilder
	{
		/// <summary>The ranges of a declaration's sealed and virtual / override / abstract keywords (w101; safe rename takes an override keyword out).</summary>
		void SetModifierRange(AccessSpecifiedElement element, SyntaxToken modifier)
		{
			switch (modifier.Kind())
			{
				case SyntaxKind.SealedKeyword: element.SealedRange = GetRange(modifier.Span); break;
				case SyntaxKind.VirtualKeyword:
				case SyntaxKind.OverrideKeyword:
				case SyntaxKind.AbstractKeyword: element.VirtualOverrideAbstractRange = GetRange(modifier.Span); break;
			}
		}
	}
}
