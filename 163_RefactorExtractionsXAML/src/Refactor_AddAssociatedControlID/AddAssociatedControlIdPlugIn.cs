/*
 * Offers a refactoring that adds an AssociatedControlID attribute to an asp:label server control,
 * naming another element of the same file by its id. The CheckAvailability handler accepts only a
 * bare caret inside a label's name or attribute range, where the attribute can still be inserted
 * and at least one id exists, and turns each id into a submenu item. Apply and PreparePreview each
 * resolve the label again from the active code and build the same attribute insertion from the
 * chosen item's caption, so the preview shows the text Apply inserts. No state is kept between
 * calls beyond the provider that InitializeComponent creates.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP.ASPHelpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Refactor_AddAssociatedControlID {
    public class AddAssociatedControlIdPlugIn : StandardPlugIn {
        /// <summary>
        /// Builds the provider first and then overwrites its designer text with the localized
        /// description, name and hint; the reverse order would dereference a null provider field.
        /// </summary>
        public AddAssociatedControlIdPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        #region Base Overrides
        public override void InitializePlugIn() {
            base.InitializePlugIn();

        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        #region Plugin
        public void LoadUserInterfaceText() {
            rpAddAssociatedControlID.Description = DevExpress.Refactor.Core.UI.AddAssociatedControlID.Description;
            rpAddAssociatedControlID.DisplayName = DevExpress.Refactor.Core.UI.AddAssociatedControlID.Name;
            rpAddAssociatedControlID.ActionHintText = DevExpress.Refactor.Core.UI.AddAssociatedControlID.ActionHintText;
        }
        #endregion

        // ZenmeRix-generated code...
        #region InitializeComponent/Dispose
        #region Component Designer generated code
        private IContainer components;
        /// <summary>
        /// The single refactoring provider; InitializeComponent wires its Apply, CheckAvailability
        /// and PreparePreview events to this class's handlers.
        /// </summary>
        private CodeProvider rpAddAssociatedControlID;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpAddAssociatedControlID = new CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpAddAssociatedControlID)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // rpAddAssociatedControlID
            this.rpAddAssociatedControlID.ActionHintText = "$AddAssociatedControlID";
            this.rpAddAssociatedControlID.AutoActivate = true;
            this.rpAddAssociatedControlID.AutoUndo = true;
            this.rpAddAssociatedControlID.Description = @"$Adds to Label control ""AssociatedControlID"" attribute that when set automatically sets focus to the associated control if you click on the label.";
            this.rpAddAssociatedControlID.ProviderName = "Add AssociatedControlID Attribute";
            this.rpAddAssociatedControlID.Register = true;
            this.rpAddAssociatedControlID.Apply += new ApplyRefactoringEventHandler(this.rpAddAssociatedControlID_Apply);
            this.rpAddAssociatedControlID.CheckAvailability += new CheckAvailabilityEventHandler(this.rpAddAssociatedControlID_CheckAvailability);
            this.rpAddAssociatedControlID.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpAddAssociatedControlID_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpAddAssociatedControlID)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        #endregion

        #region Helpers
        /// <summary>
        /// Each id becomes one submenu item with the id as both name and caption; DoApply and the
        /// preview later read the caption back as the attribute value.
        /// </summary>
        void AddSubMenuItems(List<string> controlsIDs,  CheckAvailabilityEventArgs ea){

            foreach (string controlId in controlsIDs)
                ea.AddSubMenuItem(controlId, controlId, "Associate with selected control.");
        }
        bool CheckAvailability(CheckAvailabilityEventArgs ea) {

             if (!IsValidSelection(ea))
                return false;

            ServerControlElement activeLabel = GetActiveLabelContol(ea.CodeActive);
            if (activeLabel == null)
                return false;

            if (!IsValidCaretPosition(ea.Caret, activeLabel))
                return false;

            // Probes with an empty value only to learn whether the attribute can still be
            // inserted; nothing is written to the document here.
            HtmlAttributeInsertion insertion = new HtmlAttributeInsertion(activeLabel, "associatedcontrolid", "");
            if ((insertion == null) || !insertion.CanInsert)
                return false;

            // An empty list means no element in the file has an id to point at, so the refactoring
            // is withheld rather than offering an empty submenu.
            List<string> controlsIDs = GetControlIDsList(activeLabel);
            if ((controlsIDs == null) || (controlsIDs.Count <= 0))
                return false;

            AddSubMenuItems(controlsIDs, ea);
            return true;
        }
        void DoApply(SubMenuItem selectedSubMenuItem, ServerControlElement active, TextDocument document) {

            if ((selectedSubMenuItem == null) || (active == null))
                    return;

            HtmlAttributeInsertion insertion = new HtmlAttributeInsertion(active, "AssociatedControlID", selectedSubMenuItem.Caption);
            // Any failed precondition makes Apply a silent no-op instead of inserting empty text
            // or inserting at an empty point.
            if ((insertion == null) || !insertion.CanInsert || string.IsNullOrEmpty(insertion.InsertionText) || insertion.InsertionPoint.IsEmpty)
                return;
            insertion.Insert();
        }
        /// <summary>
        /// Accepts the label itself or any element inside it, climbing to the nearest ServerControl
        /// ancestor otherwise. The name test goes through ToLower, so ASP:Label matches too; every
        /// other server control yields null.
        /// </summary>
        ServerControlElement GetActiveLabelContol(LanguageElement codeActive) {
            if (codeActive == null)
                return null;

            ServerControlElement serverControl = null;
            if (codeActive is ServerControlElement)
                serverControl = (ServerControlElement)codeActive;
            else
                serverControl = codeActive.GetParent(LanguageElementType.ServerControl) as ServerControlElement;

            if ((serverControl != null) && (serverControl.Name.ToLower() == "asp:label"))
                return serverControl;
            return null;
        }
        List<string> GetControlIDsList(ServerControlElement active){
            if (active == null)
                return null;
            SourceFile docModel = active.FileNode;
            if (docModel == null)
                return null;
            // Searches the whole node tree of the label's file, not only the label's surroundings,
            // using the id attribute as the search key; IDHelper then turns the matching elements
            // into the id list.
            TagSearchParameters tsParam = new TagSearchParameters(HtmlElementType.Unknown, string.Empty, string.Empty, "id", string.Empty);
            List<HtmlElement> allFormControlsElement = HtmlHelper.GetSpecificTagsList(docModel.Nodes, tsParam);
            return IDHelper.GetAllElementIdInScope(allFormControlsElement);
        }
        bool IsValidCaretPosition(SourcePoint caret, ServerControlElement active) {
            if (active == null)
                return false;
            // The caret qualifies when it lies on the tag name or anywhere over the span of the
            // label's attributes.
            return active.NameRange.Contains(caret) || HtmlHelper.GetAttributesFullRange(active).Contains(caret);
        }
        bool IsValidSelection(CheckAvailabilityEventArgs ea) {
              return !ea.SelectionExists;
           }
        #endregion

        #region AddAssociatedControlIDProvider events
        private void rpAddAssociatedControlID_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
            ea.Available = CheckAvailability(ea);
        }
        private void rpAddAssociatedControlID_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea) {
            // Apply resolves the label again from its own event arguments rather than reusing
            // anything computed during CheckAvailability.
            ServerControlElement active = GetActiveLabelContol(ea.CodeActive);
            if (active == null)
                return;
            DoApply(ea.SelectedSubMenuItem, active, ea.TextDocument);
        }
        private void rpAddAssociatedControlID_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            if ((ea.CodeActive == null) ||(ea.SelectedSubMenuItem == null))
                return;
            ServerControlElement active = GetActiveLabelContol(ea.CodeActive);

            if (active == null)
                return;
           // Built exactly as in DoApply, so the preview's position and text match what Apply
           // would write.
           HtmlAttributeInsertion insertion = new HtmlAttributeInsertion(active, "AssociatedControlID", ea.SelectedSubMenuItem.Caption);
            if ((insertion == null) || !insertion.CanInsert || string.IsNullOrEmpty(insertion.InsertionText) || insertion.InsertionPoint.IsEmpty)
                return;
            ea.AddCodePreview(insertion.InsertionPoint, insertion.InsertionText);
        }
        private void rpAddAssociatedControlID_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
            ea.Handled = (ea.LanguageID == "HTML") || (ea.LanguageID == "HTML/XML") || (ea.LanguageID == "CSS");
        }
        #endregion
    }
}
