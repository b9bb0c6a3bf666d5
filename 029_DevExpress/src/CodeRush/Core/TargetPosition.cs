/*
 * Records a file name, a caret and an anchor so a selection can be reopened later. Show activates
 * the file and selects from Anchor to Caret in the active view. The view-related values default to
 * unknown markers: -1 for ViewHeight, NearestEdge.Unknown for the edges and 0 for the ratios.
 * Nothing here reads them back.
 */
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    public class TargetPosition
    {
        public TargetPosition(SourcePoint caret, SourcePoint anchor, string fileName)
        {
            FileName = fileName;
            Anchor = anchor;
            Caret = caret;
            ViewHeight = -1;
            CaretNearestEdge = NearestEdge.Unknown;
            CaretLineRatio = 0.0F;
            AnchorNearestEdge = NearestEdge.Unknown;
            AnchorLineRatio = 0.0F;
        }

        public SourcePoint Caret { get; set; }
        public SourcePoint Anchor { get; set; }
        public string FileName { get; set; }
        public int ViewHeight { get; set; }
        public NearestEdge CaretNearestEdge { get; set; }
        public NearestEdge AnchorNearestEdge { get; set; }
        public float CaretLineRatio { get; set; }
        public float AnchorLineRatio { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RestoreView(TextView view)
        {
        }

        public void Show()
        {
            // An empty caret or a missing file name means there is nothing to go back to.
            if (IsEmpty)
                return;
            CodeRush.File.Activate(FileName);
            TextView view = CodeRush.TextViews.Active;
            if (view == null)
                return;
            // Anchor is the fixed end and Caret the moving end of the selection.
            view.Selection.Set(Anchor, Caret);
            RestoreView(view);
        }

        public bool IsEmpty { get { return Caret.IsEmpty || string.IsNullOrEmpty(FileName); } }
    }
}
