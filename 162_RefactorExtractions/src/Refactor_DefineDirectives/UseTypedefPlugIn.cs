/*
 * Offers a C/C++ refactoring that rewrites a #define whose body names a built-in type as a typedef
 * with the same name. The constructor wires the provider's availability, preview, language and
 * apply events, then replaces the designer texts with resource strings. Each handler reads the
 * active define directive again. Preview and apply both format the typedef directly from the
 * directive's body and name, and apply swaps the directive's range for that text.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_DefineDirectives {
    public class UseTypedefPlugIn : StandardPlugIn {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion
        #region LoadUserInterfaceText
        public void LoadUserInterfaceText() {
            rpUseTypedef.DisplayName = DevExpress.Refactor.Core.UI.UseTypedef.Name;
            rpUseTypedef.Description = DevExpress.Refactor.Core.UI.UseTypedef.Description;
            rpUseTypedef.ActionHintText = DevExpress.Refactor.Core.UI.UseTypedef.Name;
        }
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpUseTypedef = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpUseTypedef)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpUseTypedef
            // 
            this.rpUseTypedef.ActionHintText = "$Use typedef";
            this.rpUseTypedef.AutoActivate = true;
            this.rpUseTypedef.AutoUndo = true;
            this.rpUseTypedef.Description = "$Converts macros that declare an alias for a type into a typedef declaration.";
            this.rpUseTypedef.ProviderName = "Use typedef";
            this.rpUseTypedef.Register = true;
            this.rpUseTypedef.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUseTypedef_CheckAvailability);
            this.rpUseTypedef.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpUseTypedef_PreparePreview);
            this.rpUseTypedef.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpUseTypedef_LanguageSupported);
            this.rpUseTypedef.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUseTypedef_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpUseTypedef)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        public UseTypedefPlugIn()
            : base() {
            // Required by Windows.Forms Class Composition Designer support
            InitializeComponent();

            // Must follow InitializeComponent, which creates rpUseTypedef; these strings overwrite
            // the designer placeholders.
            LoadUserInterfaceText();
        }

        #region Members

        private DevExpress.Refactor.Core.RefactoringProvider rpUseTypedef;

        // Container for all the non-visual components you add to your plug-in.
        // You don't need to add any components to this container yourself.
        // Just ignore it.
        private IContainer components;
        #endregion
        #region Availability

        /// <summary>
        /// Requires no selection, an active define, and a body that CodeRush recognizes as a
        /// built-in type for the C/C++ language. The body is tested as raw text and is never
        /// parsed.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            DevExpress.CodeRush.StructuralParser.DefineDirective define = CodeRush.Source.ActiveDefineDirective;
            if (define == null)
                return RefactoringAvailability.None;

            if (ea.TextView.Selection.Exists)
                return RefactoringAvailability.None;

            string expr = define.Expression;
            if (!CodeRush.Language.IsBuiltInType(expr, "C/C++"))
                return RefactoringAvailability.None;

            // The span runs from the directive's start to the end of the macro name, so a caret on
            // the body type does not qualify.
            SourceRange constRange = new SourceRange(define.Range.Start, define.NameRange.End);
            if (!constRange.Contains(ea.Caret))
                return RefactoringAvailability.None;

            return RefactoringAvailability.FullyAvailable;
        }
        #endregion
        #region Code Generation

        private string GenerateTypedef(DevExpress.CodeRush.StructuralParser.DefineDirective define) {
            // Formatted text rather than generated code, so the body appears verbatim. For
            // example, #define WORD unsigned short becomes typedef unsigned short WORD;
            return string.Format("typedef {0} {1};", define.Expression, define.Name);
        }

        #endregion
        #region Apply Refactoring

        /// <summary>
        /// Builds the text first, then deletes the directive's range and inserts the typedef where
        /// the directive started.
        /// </summary>
        private void UseTypedef(TextDocument document, DevExpress.CodeRush.StructuralParser.DefineDirective define) {
            if (document == null || define == null)
                return;

            string code = GenerateTypedef(define);
            if (CodeRush.StrUtil.IsNullOrEmpty(code)) {
                Log.SendErrorWithStackTrace("Can't generate typedef code.");
                return;
            }

            SourceRange sr = define.Range.Clone();
            document.DeleteText(sr);
            document.InsertText(sr.Start, code);
        }

        /// <summary>
        /// Logs and stops on a null document or define before delegating.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, DevExpress.CodeRush.StructuralParser.DefineDirective define) {
            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (define == null) {
                Log.SendErrorWithStackTrace("Active DefineDirective is null.");
                return;
            }
            UseTypedef(document, define);
        }
        #endregion
        #region ZenmeRix event handlers
        private void rpUseTypedef_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Restricts the refactoring to documents whose language id is exactly C/C++.
            ea.Handled = ea.LanguageID == "C/C++";
        }

        private void rpUseTypedef_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// Uses the define active at apply time, not the one seen during the availability check.
        /// </summary>
        private void rpUseTypedef_Apply(object sender, ApplyRefactoringEventArgs ea) {
            DevExpress.CodeRush.StructuralParser.DefineDirective define = CodeRush.Source.ActiveDefineDirective;
            ApplyRefactoring(ea.TextDocument, define);
        }

        /// <summary>
        /// Shows the typedef at the top of the directive's range and strikes through the directive;
        /// nothing is shown without an active define.
        /// </summary>
        private void rpUseTypedef_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            DevExpress.CodeRush.StructuralParser.DefineDirective define = CodeRush.Source.ActiveDefineDirective;
            if (define == null)
                return;

            SourceRange sr = define.Range.Clone();
            String code = GenerateTypedef(define);
            ea.AddCodePreview(sr.Top, code);
            ea.AddStrikethrough(sr);
        }
        #endregion
    }
}
