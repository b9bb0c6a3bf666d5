/*
 * Holds one fixed set of values for drawing regions: colors and the arrow setting copied from a
 * RegionPaintingOptions source, plus the editor typeface, font size, background color and the
 * new-drawing flag passed in by the caller. The properties have only getters, so the object cannot
 * change after it is built, and callers create a new one when any input changes.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualizePlugins.Regions.Options;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.CodeRush.VisualizePlugins.Regions {
   class RegionDrawingOptions {
      /// <summary>
      /// The source is read directly, so a null source throws NullReferenceException on its first
      /// property access.
      /// </summary>
      public RegionDrawingOptions(RegionPaintingOptions source, Typeface typeface, double fontSize, Color editorBackground, Boolean useNewUI) {
         CollapsedRegionsFillColor = source.CollapsedRegionsFillColor;
         CollapsedRegionsLineColor = source.CollapsedRegionsLineColor;
         CollapsedRegionsTextColor = source.CollapsedRegionsTextColor;
         ExpandedRegionsLineColor = source.ExpandedRegionsLineColor;
         ExpandedRegionsTextColor = source.ExpandedRegionsTextColor;
         ShowArrows = source.ShowArrows;
         ArrowColor = source.ArrowColor;
         Typeface = typeface;
         FontSize = fontSize;
         EditorBackground = editorBackground;
         UseNewDrawing = useNewUI;
      }
      public Color CollapsedRegionsFillColor { get; }
      public Color CollapsedRegionsLineColor { get; }
      public Color CollapsedRegionsTextColor { get; }
      public Color ExpandedRegionsLineColor { get; }
      public Color ExpandedRegionsTextColor { get; }
      public Boolean ShowArrows { get; }
      public Color ArrowColor { get; }
      public String FontName { get; }
      public Typeface Typeface { get; }
      public Double FontSize { get; }
      public Color EditorBackground { get; }
      public Boolean UseNewDrawing { get; }
   }
}
