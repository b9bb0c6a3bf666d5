/*
 * Offers a CodeRush code provider that turns a read-write property into a read-only one by
 * regenerating it without its setter. All three handlers find the property through
 * GetActiveProperty: either the event's element itself or the nearest property that encloses it.
 * The provider is available only when the property has a setter, the caret or selection is on
 * certain parts of the property, and CodeRush.Content.IsAvailable approves. The preview strikes
 * through the setter block, and Apply replaces the whole property text with regenerated code.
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
    public class RemoveSetterPlugIn : StandardPlugIn
    {
        private System.ComponentModel.IContainer components;
        private CodeProvider cpRemoveSetter;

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

        bool IsValidSelection(Property property, TextViewSelection selection, SourcePoint caret)
        {
            if (property == null || selection == null)
                return false;
            
            Set setter = property.Setter;
            
            if (setter == null)
                return false;
            
            // A selection must cover exactly the setter's range; any other selection rejects the
            // provider, even where the caret tests below would pass.
            if (selection.Exists)
                return setter.Range == selection.LogicalRange;
            
            // Without a selection, the caret qualifies on the property name, on the property's
            // start word, on the setter's name range, or exactly at the setter's end point.
            // Elsewhere inside the body it does not.
            SourceRange nameRange = property.NameRange;
            if (nameRange.Contains(caret))
                return true;
            
            SourceRange startWordRange = CodeRush.Source.GetStartWordRange(property);
            if (startWordRange.Contains(caret))
                return true;
            
            if (setter.NameRange.Contains(caret))
                return true;
            
            if (setter.Range.End == caret)
                return true;

            return false;
        }

        bool IsAvailable(CheckContentAvailabilityEventArgs ea)
        {
            Property property = GetActiveProperty(ea.Element);
            
            if (property == null)
                return false;
                
            if (!IsValidSelection(property, ea.TextView.Selection, ea.Caret))
                return false;

            // Only after the local checks pass does CodeRush get the last word, through
            // Content.IsAvailable for this provider and property.
            return CodeRush.Content.IsAvailable(cpRemoveSetter, property);
        }

        Property GetActiveProperty(LanguageElement element)
        {
            if (element == null)
                return null;
            // An element inside the property, such as the setter or a statement in it, resolves to
            // the enclosing property; null means no property encloses the element.
            Property property = element as Property;
            if(property == null)
                property = element.GetParent(LanguageElementType.Property) as Property;
            return property;
        }

        void cpRemoveSetter_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
        }

        void cpRemoveSetter_Apply(object sender, ApplyContentEventArgs ea)
        {
            Property property = GetActiveProperty(ea.Element);
            if (property == null)
                return;

            // The edits are made on a clone, so the original node stays intact. The clone drops
            // its setter and is flagged read-only before code is generated from it.
            Property cloneProperty = (Property)property.Clone();
            cloneProperty.RemoveNode(cloneProperty.Setter);
            cloneProperty.IsReadOnly = true;
            string newCode = CodeRush.CodeMod.GenerateCode(cloneProperty, true);

            // The range is taken before the text is deleted, and the regenerated property is
            // inserted at its start, so the new code takes the old declaration's place.
            SourceRange propertyRange = property.Range.Clone();
            ea.TextDocument.DeleteText(propertyRange);
            CodeRush.TextExpansions.Insert(ea.TextDocument, propertyRange.Start, newCode, false, true);
        }

        void cpRemoveSetter_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            Property property = GetActiveProperty(ea.Element);
            if (property == null)
                return;

            Set setter = property.Setter;
            if (setter == null)
                return;
                
            // The full block range is struck through, so the preview marks the whole set accessor
            // with its body, not just the keyword.
            SourceRange setterRange = setter.GetFullBlockRange();
            ea.AddStrikethrough(setterRange);
        }

        public RemoveSetterPlugIn()
        {
            // Required for CodeRush Designer support
            InitializeComponent();
            // Set after InitializeComponent, because that method creates cpRemoveSetter; assigning
            // earlier would dereference a null field.
            cpRemoveSetter.CodeIssueMessage = "Unused setter";
        }
        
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
            this.cpRemoveSetter = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpRemoveSetter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpRemoveSetter
            // 
            this.cpRemoveSetter.ActionHintText = "Remove Setter";
            this.cpRemoveSetter.AutoActivate = true;
            this.cpRemoveSetter.AutoUndo = true;
            this.cpRemoveSetter.Description = "Removes the setter accessor from this property.";
            this.cpRemoveSetter.ProviderName = "Remove Setter";
            this.cpRemoveSetter.Register = true;
            this.cpRemoveSetter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpRemoveSetter_Apply);
            this.cpRemoveSetter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpRemoveSetter_CheckAvailability);
            this.cpRemoveSetter.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpRemoveSetter_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.cpRemoveSetter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
    #endregion

}
