/*
 * Holds one surround template: the lines to place above and below the selection, its caption,
 * description, glyph index, indent flag, and caret and selection options for after the embed.
 * Execute applies it to a document inside one compound action.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_SurroundWith
{
    public class SurroundWithDefinition
    {
        public readonly string[] Top;
        public readonly string[] Bottom;
        public readonly string Caption;
        public readonly string Description;
        public readonly int ImageIndex;
        public readonly bool Indent;
        public readonly PostEmbeddingCaretPosition Caret;
        public readonly PostEmbeddingSelectionAdjustment Selection;

        public SurroundWithDefinition(string[] top, string[] bottom, string caption, string description, int imageIndex, 
                                                           bool indent, PostEmbeddingCaretPosition caret, PostEmbeddingSelectionAdjustment selection)
        {
            Top = top;
            Bottom = bottom;
            Caption = caption;
            Description = description;
            ImageIndex = imageIndex;
            Indent = indent;
            Caret = caret;
            Selection = selection;
        }

        /// <summary>
        /// Fills in the rest. For example, caption "Class" gives the description "Surround With:
        /// Class", image index -1, an unchanged caret and a selection that includes the surrounding
        /// code.
        /// </summary>
        public SurroundWithDefinition(string[] top, string[] bottom, string caption, bool indent)
            : this(top, bottom, caption, "Surround With: " + caption, -1, indent, PostEmbeddingCaretPosition.NoChange, PostEmbeddingSelectionAdjustment.IncludeSurroundingCode)
        {
        }

        public void Execute(DevExpress.CodeRush.Core.TextDocument document)
        {
            // Closing the action in finally ends it even when extending or embedding throws.
            ICompoundAction action = CodeRush.TextBuffers.NewMultiFileCompoundAction("Surround With: " + this.Caption, true);
            try
            {
                // Widens the selection to whole lines so that the whole-line embed covers complete
                // lines.
                document.ActiveView.Selection.ExtendToWholeLines();
                document.EmbedWholeLineSelection(Top, Bottom, Description, true, Indent, Caret, Selection);
            }
            finally
            {
                action.Close();
            }
        }
    }
}
