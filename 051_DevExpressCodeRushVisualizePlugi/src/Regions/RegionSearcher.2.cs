/*
 * Defines the per-language contract for finding regions and the options used to draw region
 * adornments. A searcher reports its language name and returns one RegionInfo per region found
 * within the given text spans. RegionAdornmentNewViewModel reads ShowArrows and EditorBackground
 * from these options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using DevExpress.CodeAnalysis.Regions;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualizePlugins.Regions.Adornments;
using DevExpress.Mvvm;
using Microsoft.CodeAnalysis.Text;
using DevExpress.CodeAnalysis.UI.Glyphs.RegionAdornment;
using System.Windows.Media;

namespace DevExpress.CodeRush.VisualizePlugins.Regions {
	public abstract class RegionSearcher {
		public abstract string Language { get; }
		public abstract IReadOnlyList<RegionInfo> GetInfos(ITextDocument textDocument, IReadOnlyList<TextSpan> spans);

		/// <summary>
		/// A single shared read-only empty list that searchers return when they find nothing, so
		/// they avoid allocating a new one.
		/// </summary>
		public static readonly IReadOnlyList<RegionInfo> EmptyResult = Array.AsReadOnly(new RegionInfo[] { });
	}

	public class RegionDrawingOptions {
		/// <summary>
		/// When this is false, the view model reports the arrows as Collapsed, so they take no
		/// layout space.
		/// </summary>
		public bool ShowArrows { get; set; }
		public System.Windows.FontWeight RegionTextWeight { get; set; }
		public System.Windows.Media.Color RegionTextColor { get; set; }
		public DevExpress.CodeAnalysis.Colors.HighlightingStyle RegionHighlighting { get; set; }
		public System.Windows.Media.Pen RegionArrowColor { get; set; }
		public System.Windows.Thickness RegionMargin { get; set; }
		public System.Windows.Media.Color IndicatorBrushColor { get; set; }

		/// <summary>
		/// The Background of the editor
		/// </summary>
		public System.Windows.Media.Color EditorBackground { get; set; }
	}
}
