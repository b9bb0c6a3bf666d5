/*
 * Declares the ways a color value can appear in source, from name references to From-style calls
 * and hexadecimal values, and the languages color handling distinguishes. It also declares an
 * interface that returns the list of colors used in the active document.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_ShowColor
{
    enum ResultColorReference
    {
        NewWPFSolidColorBrushInstance
    }

    enum ColorValuePresentation
    {
        ColorNameReference,
        ColorsNameReference,
        SystemColorsNameReference,
        KnownColorNameReference,
        ColorFromRgbCall,
        ColorFromArgbCall,
        ColorFromNameCall,
        ColorFromKnownColorCall,
        HexadecimalValue
    }

    public interface IGetDocColors
    {
        List<Color> GetColorsUsedInActiveDocument();
    }
   
    enum Language
    {
        CSharp,
        Basic,
        HTML,
        XAML,
        CSS,
        WPF,
        XNA,
        Unsupported
    }

}
