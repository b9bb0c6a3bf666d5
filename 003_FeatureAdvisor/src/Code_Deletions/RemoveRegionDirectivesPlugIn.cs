/*
 * Offers a CodeRush code provider that deletes the #region and #endregion lines around the active
 * region and leaves the enclosed code in place. CheckAvailability offers it only when the caret is
 * on one of the two directive lines, or when the selection matches the region or its name exactly.
 * PreparePreview strikes through both directives, and Apply removes their two lines. All three
 * handlers read the region from CodeRush.Source.ActiveRegion, not from their event arguments.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace Code_Deletions
{
    // ZenmeRix-generated code...
    #region CodeRush Component Designer
    public class RemoveRegionDirectivesPlugIn : StandardPlugIn
    {
        private System.ComponentModel.IContainer components;
        private CodeProvider cpRemoveRegion;

        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        // ZenmeRix-generated code...
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        bool IsValidSelection(RegionDirective region, TextViewSelection selection, SourcePoint caret)
        {
            if(region == null || selection == null)
                return false;

            // With a selection, only an exact match of the whole region range or of its name range
            // counts; a partial selection disables the provider.
            if(selection.Exists)
                return selection.LogicalRange == region.Range || 
                       selection.LogicalRange == region.NameRange;

            int startLine = region.StartLine;
            int endLine = region.EndLine;

            // Without a selection the caret column is ignored: any position on the #region line or
            // the #endregion line qualifies, but a line inside the region does not.
            int caretLine = caret.Line;

            return (startLine == caretLine || endLine == caretLine);
        }

        void cpRemoveRegion_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            RegionDirective region = CodeRush.Source.ActiveRegion;

            if(region == null)
                return;
                            
            if(!IsValidSelection(region, ea.TextView.Selection, ea.Caret))
                return;

            ea.Available = true;
        }

        void cpRemoveRegion_Apply(object sender, ApplyContentEventArgs ea)
        {
            TextDocument txtDoc = ea.TextDocument;
    
            if(txtDoc == null)
            {
                DevExpress.CodeRush.Diagnostics.General.Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            RegionDirective region = CodeRush.Source.ActiveRegion;

            if(region == null)
            {
                DevExpress.CodeRush.Diagnostics.General.Log.SendErrorWithStackTrace("Active RegionDirective is null.");
                return;
            }

            int startLine = region.StartLine;
            int endLine = region.EndLine;

            // The end line is deleted first so startLine still points at the #region line;
            // deleting the start line first would shift #endregion up one line, and the second
            // call would remove the wrong line.
            txtDoc.DeleteLine(endLine);
            txtDoc.DeleteLine(startLine);

            // After both deletions the first enclosed line has moved up to startLine, so the caret
            // lands at its first column.
            txtDoc.ActiveView.Caret.MoveTo(startLine, 1);
        }

        void cpRemoveRegion_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            RegionDirective region = CodeRush.Source.ActiveRegion;

            if(region == null)
                return;
            
            // Column distance from the region's start to the end of its name, so the first
            // strikethrough covers the directive keyword and the name; a region starting at column
            // 5 whose name ends at column 30 gives 25.
            int keywordLength = region.NameRange.End.Offset - region.StartOffset;
            SourceRange startRange = new SourceRange(region.Range.Start, 
                                                     region.Range.Start.OffsetPoint(0, keywordLength) );

            // Steps back EndTokenLength columns from the region's end, so the second strikethrough
            // covers only the closing directive token.
            SourcePoint sp = region.Range.End.OffsetPoint(0, -region.EndTokenLength);
            SourceRange endRange = new SourceRange( sp, region.Range.End);

            ea.AddStrikethrough(startRange);
            ea.AddStrikethrough(endRange);
        }

        public RemoveRegionDirectivesPlugIn()
        {
            // Required for CodeRush Designer support
            InitializeComponent();
        }
        /// <summary>
        /// Disposing the container also disposes the code provider that InitializeComponent created
        /// inside it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cpRemoveRegion = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpRemoveRegion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpRemoveRegion
            // 
            this.cpRemoveRegion.ActionHintText = "Remove Region";
            this.cpRemoveRegion.AutoActivate = true;
            this.cpRemoveRegion.AutoUndo = true;
            this.cpRemoveRegion.Description = "Removes the surrounding region and endregion directives.";
            this.cpRemoveRegion.ProviderName = "Remove Region Directives";
            this.cpRemoveRegion.Register = true;
            this.cpRemoveRegion.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpRemoveRegion_Apply);
            this.cpRemoveRegion.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpRemoveRegion_CheckAvailability);
            this.cpRemoveRegion.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpRemoveRegion_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.cpRemoveRegion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
    #endregion

}
