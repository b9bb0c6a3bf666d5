/*
 * Places a 16×16 clickable icon tile in the editor beside a code element and keeps it clear of
 * other adornments. CreateBinding anchors the tile, moving it past a collapsed region and left of
 * the anchor unless the data is for a namespace. It then tests a vertically trimmed copy of the
 * tile's bounds against space the view already uses. On overlap it first slides the tile left,
 * then falls back to shifting it right. NewAdornment draws the bound frame as a TileIconVisual
 * with a hand cursor.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_UnitTestRunner {
	internal class DocumentTileIcon : TextDocumentTile {
		private const int INT_TileDimension = 16;
		public DocumentTileIcon(DocPoint point, CoreEventHub master)
			: base(point, master) {
		}
		protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end) {
			SourcePoint sourcePoint = new SourcePoint(this.Start.Row, this.Start.Column);
			// Read as TileIconData; the IsNamespace flag later decides the horizontal placement.
			TileIconData data = this.Object as TileIconData;
			TextDocument textDocument = view.TextDocument;
			if (textDocument != null) {
				LanguageElement foundNode = textDocument.GetNodeAt(sourcePoint);
				if (foundNode != null)
				{
					CollapsibleRegion region = textDocument.GetCollapsibleRegion(foundNode.Range, view);
					// When the element under the anchor sits in a collapsed region, the anchor
					// moves two offset positions further.
					if (region != null && region.Collapsed)
						sourcePoint.Offset += 2;
				}
			}
			TileElementFrame rightElementStyle = new TileElementFrame(view, new SourceRange(sourcePoint));
			if (!data.IsNamespace)
				rightElementStyle.XOffset -= INT_TileDimension;
			rightElementStyle.TileWidth = INT_TileDimension;
			rightElementStyle.TileHeight = INT_TileDimension;
			Rect bounds = rightElementStyle.CalculateGeometry().Bounds;
			// Only the middle half of the tile's height is tested for overlap, so neighbours
			// touching the top or bottom edge don't count as collisions.
			this.TrimHeight(ref bounds);
			Rect intersectedBounds = view.GetIntersectedBounds(bounds);
			if (!intersectedBounds.IsEmpty) {
				// Moves the tile so its right edge lands one unit left of the overlapping area,
				// e.g. bounds.Right 100 and intersected Left 90 changes XOffset by -11.
				rightElementStyle.XOffset = rightElementStyle.XOffset + intersectedBounds.Left - bounds.Right - 1;
				bounds = rightElementStyle.CalculateGeometry().Bounds;
				// The overlap is rechecked only if the moved tile still starts right of x=0;
				// otherwise the old non-empty overlap stands and the tile is shifted right.
				if (bounds.Left > 0) {
					this.TrimHeight(ref bounds);
					intersectedBounds = view.GetIntersectedBounds(bounds);
				}
			}
			if (!intersectedBounds.IsEmpty)
				rightElementStyle.ShiftToTheRight(view);
			return rightElementStyle;
		}
		private void TrimHeight(ref Rect bounds) {
			if (bounds.IsEmpty)
				return;
			// For a 16-unit-high rect: trimHeight 4, so the rect moves down 4 and becomes 8 high.
			double trimHeight = bounds.Height / 4;
			bounds = bounds.Offset(0, trimHeight);
			bounds.Height = trimHeight * 2;
		}
		public override bool ReserveSpace {
			get { return true; }
		}
		protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding) {
			return new TileIconVisual(binding) {
				Cursor = Cursors.Hand
			};
		}
	}
}
