/*
 * Shows one arrow adornment in a text document at a picker location and removes it again. Move
 * first removes every adornment registered under the feature name and then adds one at the new
 * location, so repeated moves do not leave old arrows behind. Accept and Cancel only remove.
 * Before the arrow is placed, its position is pushed right to a minimum column on the same line.
 */
using System;
using DevExpress.CodeAnalysis.TargetPicker;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker {
    public class TargetPicker 
    {
        private const string FeatureName = "Target Picker";
        /// <summary>
        /// Smallest character column the arrow may sit at. A position left of it is moved to this
        /// column on the same line.
        /// </summary>
        internal const int INT_MinVisibleColumn = 5;
        private readonly ITextDocument textDocument;
        private readonly TargetPickerAppearance appearance;
        public TargetPicker(ITextDocument textDocument, TargetPickerAppearance appearance) {
            this.textDocument = textDocument;
            this.appearance = appearance;
        }
        int CorrectPosition(int position) {
            if(textDocument == null)
                return position;
            var textDocumentBuffer = textDocument.TextBuffer;
            if(textDocumentBuffer == null)
                return position;
            int line, character;
            textDocumentBuffer.GetLineAndCharacterFromPosition(position, out line, out character);
            var firstVisibleColumn = Math.Max(character, INT_MinVisibleColumn);
            return textDocumentBuffer.GetPositionFromLineAndCharacter(line, firstVisibleColumn);
        }
        private void AddAdornment(TargetPickerLocation location) {
            // A null location adds nothing, so Move(null) only clears the arrow.
            if (location == null)
                return;
            var adornmentModel = new TargetPickerAdornmentModel(FeatureName, appearance);
            var arrowPosition = CorrectPosition(location.InsertionInfo.Position);
            textDocument.AddEditorAdornment(adornmentModel, arrowPosition, arrowPosition, TextSpanTrackingMode.EdgeInclusive);
        }
        private void RemoveAdornment() {
            textDocument.RemoveFeatureAdornments(FeatureName);
        }
        public void Move(TargetPickerLocation location) {
            RemoveAdornment();
            AddAdornment(location);
        }
        public void Accept() {
            RemoveAdornment();
        }
        public void Cancel() {
            RemoveAdornment();
        }
    }
}
