using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.StructuralParser.VB
{
	partial class VBElementBuilder
	{
		/// <summary>The ranges of the Overloads, the NotOverridable / NotInheritable and the Overridable / Overrides / MustOverride keywords.</summary>
		void SetModifierRange(AccessSpecifiedElement element, SyntaxToken modifier)
		{
			switch (modifier.Kind())
			{
				case SyntaxKind.OverloadsKeyword: element.OverloadsRange = GetRange(modifier); break;
				case SyntaxKind.NotOverridableKeyword:
				case SyntaxKind.NotInheritableKeyword: element.SealedRange = GetRange(modifier); break;
				case SyntaxKind.OverridableKeyword:
				case SyntaxKind.OverridesKeyword:
				case SyntaxKind.MustOverrideKeyword: element.VirtualOverrideAbstractRange = GetRange(modifier); break;
			}
		}
	}
}
