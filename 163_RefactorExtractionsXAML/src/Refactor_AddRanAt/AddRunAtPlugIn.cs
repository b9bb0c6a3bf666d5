/*
 * Offers a refactoring that adds runat="server" to an HTML element of a non-Razor markup file.
 * GetAvailability takes the element from the active code or its parent, refuses page and register
 * directives, requires the caret to be no later than the end of the last attribute (or of the tag
 * name when there are none), and withdraws the offer once any attribute is runat with value
 * server. Apply renders the attribute through the language generator, inserts it after the last
 * attribute or the name and formats the result, while the preview places a literal at the end of
 * the last detail node or the name. Each handler resolves the element independently; no state is
 * shared.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_AddRanAt {
    public class AddRunAtPlugIn : StandardPlugIn {
        public AddRunAtPlugIn() {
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
            rpAddRunAt.Description = DevExpress.Refactor.Core.UI.AddRunAt.Description;
            rpAddRunAt.DisplayName = DevExpress.Refactor.Core.UI.AddRunAt.Name;
            rpAddRunAt.ActionHintText = DevExpress.Refactor.Core.UI.AddRunAt.ActionHintText;
        }
        #endregion

        // ZenmeRix-generated code...
        #region InitializeComponent/Dispose
        #region Component Designer generated code
        private IContainer components;
        /// <summary>
        /// The LanguageSupported handler limits this provider to the HTML, HTML/XML and CSS
        /// language ids.
        /// </summary>
        private DevExpress.CodeRush.Core.CodeProvider rpAddRunAt;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpAddRunAt = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpAddRunAt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // rpAddRunAt
            this.rpAddRunAt.ActionHintText = "$AddRunAt";
            this.rpAddRunAt.AutoActivate = true;
            this.rpAddRunAt.AutoUndo = true;
            this.rpAddRunAt.Description = "$Adds runat=\"server\" attribute to controls or tags.";
            this.rpAddRunAt.ProviderName = "Add RunAt Attribute";
            this.rpAddRunAt.Register = true;
            this.rpAddRunAt.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpAddRunAt_LanguageSupported);
            this.rpAddRunAt.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpAddRunAt_Apply);
            this.rpAddRunAt.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpAddRunAt_CheckAvailability);
            this.rpAddRunAt.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpAddRunAt_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpAddRunAt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        #endregion

        #region Helpers
        /// <summary>
        /// Builds a detached attribute node only so the language generator can render it as text;
        /// it is never added to the element's attribute collection.
        /// </summary>
        HtmlAttribute GetRunat() {
            HtmlAttribute attribute = new DevExpress.CodeRush.StructuralParser.HtmlAttribute();
            attribute.Name = "runat";
            attribute.Value = "server";
            return  attribute;
        }

        /// <summary>
        /// The insertion point follows the same rule as availability: after the last attribute when
        /// there is one, else after the tag name. An empty range on either aborts the edit rather
        /// than inserting at an undefined point.
        /// </summary>
        static void DoUpdate(TextDocument document, HtmlElement active, string code) {
            if ((document == null) || (active == null) || (active.Attributes == null) || string.IsNullOrEmpty(code))
                return;
            SourcePoint insertionPoint;
            if (active.Attributes.Count > 0) {
                SourceRange lastAttributeRange = active.Attributes[active.Attributes.Count - 1].Range;
                if (lastAttributeRange.IsEmpty)
                    return;
                else
                    insertionPoint = lastAttributeRange.End;
            } else {
                SourceRange NameRange = active.NameRange;
                if (NameRange.IsEmpty)
                    return;
                else
                    insertionPoint = NameRange.End;
            }
            // The generated code carries no spacing of its own: a space parts it from the tag's name or
            // last attribute, and formatting the inserted range tidies the tag.
            SourceRange resultRange = document.InsertText(insertionPoint, " " + code);
            document.Format(resultRange);
        }
        void DoApply(TextDocument document, HtmlElement active) {
            if ((document == null) || (active == null))
                return;
            HtmlAttribute runat = GetRunat();
            if (runat == null)
                return;
            // DoUpdate receives only this generated text and adds nothing but a leading space.
            string code = CodeRush.Language.GenerateElement(runat);
            DoUpdate(document, active, code);
        }
        /// <summary>
        /// Climbs one parent level only, so when the parent is not an HtmlElement the result is
        /// Empty. The end point comes from the element's last detail node, not from its attribute
        /// list.
        /// </summary>
        SourcePoint GetRunatInsertPoint(LanguageElement element) {
            if (element == null)
                return SourcePoint.Empty;
            HtmlElement active;
            if (element is HtmlElement)
                active = element as HtmlElement;
            else
                active = element.Parent as HtmlElement;
            if (active == null)
                return SourcePoint.Empty;
            if (active.DetailNodeCount > 0) {
                SourceRange lastDetailRange = active.LastDetail.Range;
                if (lastDetailRange.IsEmpty)
                    return SourcePoint.Empty;
                return lastDetailRange.End;
            } else {
                SourceRange activeNameRange = active.NameRange;
                if (activeNameRange.IsEmpty)
                    return SourcePoint.Empty;
                return activeNameRange.End;
            }
        }
        RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            LanguageElement active = ea.CodeActive;
            SourcePoint caret = ea.Caret;
            // A selection disables the offer, and the file node check then excludes Razor files.
            if ((active == null) || ea.Selection.Exists)
                return RefactoringAvailability.NotAvailable;
            if (SourceModelUtils.IsRazorFile(active.FileNode))
                return RefactoringAvailability.NotAvailable;
            HtmlElement element;
            if (active is HtmlElement)
                element = active as HtmlElement;
            else
                element = active.Parent as HtmlElement;
            // Page and register directives are HtmlElement subtypes, so they pass the cast and
            // must be refused explicitly.
            if ((element == null) || (element is PageDirective) || (element is RegisterDirective))
                return RefactoringAvailability.NotAvailable;

            int carretOffset = caret.Offset;
            HtmlAttributeCollection Attributes = element.Attributes;
            int line = caret.Line;
            if ((Attributes == null) || (Attributes.Count <= 0)) {
                SourceRange NameRange = element.NameRange;
                if (NameRange.IsEmpty)
                    return RefactoringAvailability.NotAvailable;
                // With no attributes the caret must be on the tag name's line and not past its
                // end. This tests element.NameRange, the tag's own name.
                if ((carretOffset > NameRange.End.Offset) || (line != NameRange.End.Line))
                    return RefactoringAvailability.NotAvailable;
            } else {
                SourceRange LastAttributeRange = Attributes[Attributes.Count - 1].Range;
                if (LastAttributeRange.IsEmpty)
                    return RefactoringAvailability.NotAvailable;
                if ((carretOffset > LastAttributeRange.End.Offset) || (line > LastAttributeRange.End.Line))
                    return RefactoringAvailability.NotAvailable;
            }
            // Any attribute with an empty name or value ends the check as not available. Name and
            // value are compared case-insensitively, so RunAt="Server" blocks the offer, while
            // runat with any other value does not.
            if (Attributes != null)
            foreach (HtmlAttribute atr in Attributes) {
                string atrName = atr.Name;
                string atrValue = atr.Value;
                if (string.IsNullOrEmpty(atrName) || string.IsNullOrEmpty(atrValue))
                    return RefactoringAvailability.NotAvailable;
                if ((atrName.ToLower() == "runat") && (atrValue.ToLower() == "server"))
                    return RefactoringAvailability.NotAvailable;
            }
            return RefactoringAvailability.Available;
        }
        #endregion

        #region RunatProvider events
        private void rpAddRunAt_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }
        private void rpAddRunAt_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea) {
            LanguageElement active = ea.CodeActive;
            if (active == null)
                return;
            HtmlElement element;
            if (active is HtmlElement)
                element = active as HtmlElement;
            else
                element = active.Parent as HtmlElement;
            if (element == null)
                return;
            DoApply(ea.TextDocument, element);
        }
        private void rpAddRunAt_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea) {
            TextDocument document = ea.TextDocument;
            // The preview shows a fixed literal instead of calling the generator, at the point
            // GetRunatInsertPoint finds; an Empty point is passed to the preview unchanged.
            string code = "runat=\"server\"";
            SourcePoint insertionPoint = GetRunatInsertPoint(ea.Element);
            ea.AddCodePreview(insertionPoint, code);
        }
        private void rpAddRunAt_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
            // Only these three language ids are handled; any other leaves Handled false.
            ea.Handled = (ea.LanguageID == "HTML") || (ea.LanguageID == "HTML/XML") || (ea.LanguageID == "CSS");
        }
        #endregion
    }
}
