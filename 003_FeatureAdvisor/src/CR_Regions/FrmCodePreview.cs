/*
 * Shows a borderless hint window with a read-only preview of a range of source lines. ShowCodeHint
 * loads the preview text through GetText, sizes the window to the code view, and places it either
 * at a given point or below the range's first line with X taken from the mouse cursor. GetText
 * keeps at most 24 lines, strips the common indentation down to one space and adds " ..." at the
 * end. CursorInside lets callers test whether the mouse is over the window.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace CR_Regions {
    public class FrmCodePreview : MessageHintBase {

        #region Fields

        private IContainer components = null;
        internal CodeView codeView;

        #endregion

        #region Constructors

        public FrmCodePreview()
            : base() {
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns without showing anything when the view has no document or an IDE or refactoring
        /// menu is open.
        /// </summary>
        public void ShowCodeHint(TextView textView, SourceRange sourceRange, Point location, Color borderColor) {
            if (textView == null)
                return;
            TextDocument document = textView.TextDocument;
            if (document == null)
                return;
            if (CodeRush.IDE.IsMenuActive || CodeRush.Refactoring.IsMenuActive)
                return;

            codeView.BorderColor = borderColor;
            codeView.UseEditorFont = false;
            codeView.ShowCode(GetText(document, sourceRange), document.Language);
            // The font is set before GetIdealSize so the window size matches the status font, and
            // the form then takes the code view's size.
            codeView.Font = SystemFonts.StatusFont;
            codeView.Size = codeView.GetIdealSize();
            Size = codeView.Size;

            string topLeft_lineText = document.GetLine(sourceRange.Start.Line);
            // Column just past the leading whitespace; a line starting with four spaces gives
            // column 5.
            int topLeft_scanChar = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(topLeft_lineText) + 1;
            SourcePoint topLeft = new SourcePoint(sourceRange.Start.Line, topLeft_scanChar);
            if (location.IsEmpty)
                Location = GetBestLocation(textView, topLeft);
            else
                Location = location;
            if (!Visible)
                Show();
        }

        /// <summary>
        /// On any exception the error is logged and the unchanged full text is returned.
        /// </summary>
        private string GetText(TextDocument document, SourceRange sourceRange) {
            if (document == null)
                return string.Empty;
            string allText = document.GetText(sourceRange.Start.Line, sourceRange.End.Line);
            try {
				StringCollection coll = CodeRush.StrUtil.CollectionFromString(allText);
                string[] lines = new string[coll.Count];
                coll.CopyTo(lines, 0);
                List<string> codeLines = new List<string>();
                codeLines.AddRange(lines);
                if (codeLines.Count > 24)
                    codeLines.RemoveRange(24, codeLines.Count - 24);

                // Text length is an upper bound on any line's indent, so the loop below finds the
                // smallest indent among non-empty lines.
                int shiftSize = allText.Length;
                bool ss = false;
                for (int i = 0; i < codeLines.Count; i++) {
                    string text = codeLines[i];
                    if (!string.IsNullOrEmpty(text)) {
                        int leadingSpaces = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(text);
                        if (leadingSpaces < shiftSize) {
                            shiftSize = leadingSpaces;
                            ss = true;
                        }
                    }
                }
                // With no non-empty line, or a line that has no indent, the full text is returned
                // unchanged, so the 24-line cut is not applied in that case.
                if (!ss || shiftSize <= 0)
                    return allText;

                string result = string.Empty;
                for (int i = 0; i < codeLines.Count; i++) {
                    // Empty lines are left out of the preview.
                    if (!string.IsNullOrEmpty(codeLines[i])) {
                        // Removes one character fewer than the common indent, leaving one leading
                        // space: with a minimum indent of 8, each line loses 7 characters.
                        if (shiftSize > 1)
                            result += CodeRush.StrUtil.AddLineTerminatorIfNecessery(codeLines[i].Remove(0, shiftSize - 1));
                        else if (shiftSize == 1)
                            result += CodeRush.StrUtil.AddLineTerminatorIfNecessery(codeLines[i]);
                        else
                            result += CodeRush.StrUtil.AddLineTerminatorIfNecessery(" " + codeLines[i]);
                    }
                }
                // The marker is added whether or not lines were cut.
                result += " ...";

                return result;
            } catch (Exception ex) {
                LogBase<DevExpress.CodeRush.Diagnostics.UserInterface.Log>.SendException(ex);
        return allText;
            }
        }

        /// <summary>
        /// Moves down one line height from the range's first text position, converts to screen
        /// coordinates, then takes X from the mouse cursor.
        /// </summary>
        private Point GetBestLocation(TextView textView, SourcePoint topLeft) {
            Point textPoint = textView.GetPoint(topLeft);
            textPoint.Offset(0, textView.LineHeight);
            Point screenPoint = textView.ToScreenPoint(textPoint);
            screenPoint.X = Cursor.Position.X;
            return screenPoint;
        }

        #endregion

        #region Properties

        public bool CursorInside {
            get { return this.Bounds.Contains(Cursor.Position); }
        }

        #endregion

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCodePreview));
            this.codeView = new DevExpress.CodeRush.UserControls.CodeView();
            ((System.ComponentModel.ISupportInitialize)(this.codeView)).BeginInit();
            this.SuspendLayout();
            // 
            // codeView
            // 
            this.codeView.BackColor = System.Drawing.SystemColors.Info;
            this.codeView.BorderColor = System.Drawing.SystemColors.WindowFrame;
            this.codeView.LanguageID = "CSharp";
            this.codeView.LeftPixel = 0;
            this.codeView.Location = new System.Drawing.Point(0, 0);
            this.codeView.Name = "codeView";
            this.codeView.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.codeView.Size = new System.Drawing.Size(284, 264);
            this.codeView.TabIndex = 0;
            this.codeView.TextChangeEffect = default(DevExpress.CodeRush.UserControls.TextChangeEffect);
            this.codeView.TopLine = 0;
            this.codeView.TransitionTime = 900;
            // 
            // FrmCodePreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.Controls.Add(this.codeView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmCodePreview";
            this.ShowIcon = false;
            ((System.ComponentModel.ISupportInitialize)(this.codeView)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
