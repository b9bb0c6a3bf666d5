/*
 * Offers a C/C++ refactoring that replaces a #define whose body is a primitive or unary expression
 * with an equivalent const declaration. The constructor wires the provider's events and then
 * replaces its designer text with resource strings. CheckAvailability, PreparePreview and Apply
 * each read the active define directive again from CodeRush.Source. Preview and apply both call
 * GenerateConstant, which parses the body only to choose the const type and writes the body text
 * out unchanged as the value. Apply deletes the directive's range and inserts the generated code
 * at its start.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_DefineDirectives {
    public class UseConstPlugIn : StandardPlugIn {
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
            rpUseConst.DisplayName = DevExpress.Refactor.Core.UI.UseConst.Name;
            rpUseConst.Description = DevExpress.Refactor.Core.UI.UseConst.Description;
            rpUseConst.ActionHintText = DevExpress.Refactor.Core.UI.UseConst.Name;
        }
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpUseConst = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpUseConst)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpUseConst
            // 
            this.rpUseConst.ActionHintText = "$Use Const";
            this.rpUseConst.AutoActivate = true;
            this.rpUseConst.AutoUndo = true;
            this.rpUseConst.Description = "$Converts macros that declare an alias for a primitive expression into a const d" +
                "eclaration.";
            this.rpUseConst.ProviderName = "Use Const";
            this.rpUseConst.Register = true;
            this.rpUseConst.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUseConst_CheckAvailability);
            this.rpUseConst.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpUseConst_PreparePreview);
            this.rpUseConst.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpUseConst_LanguageSupported);
            this.rpUseConst.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUseConst_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpUseConst)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        public UseConstPlugIn()
            : base() {
            // Required by Windows.Forms Class Composition Designer support
            InitializeComponent();

            // Must follow InitializeComponent, which creates rpUseConst; these strings overwrite
            // the placeholder texts set there.
            LoadUserInterfaceText();
        }

        #region Members

        /// <summary>
        /// Provider that receives the availability, preview, language and apply events; it is
        /// created and subscribed in InitializeComponent.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpUseConst;

        // Container for all the non-visual components you add to your plug-in.
        // You don't need to add any components to this container yourself.
        // Just ignore it.
        private IContainer components;
        #endregion
        #region Availability

        /// <summary>
        /// Available only with no selection and on an active define whose body parses to a
        /// primitive literal or a unary operator expression, such as -1. A body that fails to parse
        /// yields null and fails the type test.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            DevExpress.CodeRush.StructuralParser.DefineDirective define = CodeRush.Source.ActiveDefineDirective;
            if (define == null)
                return RefactoringAvailability.None;

            if (ea.TextView.Selection.Exists)
                return RefactoringAvailability.None;

            Expression expr = GetDefineExpression(define);
            if (!(expr is PrimitiveExpression) && !(expr is UnaryOperatorExpression))
                return RefactoringAvailability.None;

            // For #define MAX 10 this span runs from the directive's start through the end of MAX,
            // so a caret on 10 does not offer the refactoring.
            SourceRange constRange = new SourceRange(define.Range.Start, define.NameRange.End);
            if (!constRange.Contains(ea.Caret))
                return RefactoringAvailability.None;

            return RefactoringAvailability.FullyAvailable;
        }
        #endregion
        #region Code Generation

        /// <summary>
        /// Builds a Const with the macro's name, the raw body as value and a type inferred from the
        /// parsed body. The language generator then renders it as source text.
        /// </summary>
        private string GenerateConstant(DevExpress.CodeRush.StructuralParser.DefineDirective define) {
            Const newConst = new Const();
            newConst.Name = GetConstName(define);
            newConst.Value = GetConstValue(define);
            newConst.MemberTypeReference = GetConstType(define);
            return GetConstCode(newConst);
        }

        private string GetConstCode(Const newConst) {
            string code = CodeRush.Language.GenerateElement(newConst);
            // Trims the generator's trailing line break so the replacement does not add one of its
            // own.
            return CodeRush.StrUtil.RemoveLastLineTerminator(code);
        }

        private string GetConstName(DevExpress.CodeRush.StructuralParser.DefineDirective define) {
            return define.Name;
        }

        /// <summary>
        /// Under C++ a primitive body gets a native type. Any other body, such as a unary -1, uses
        /// the type name CodeRush.Refactoring infers for the expression. The body is parsed again
        /// here, separately from the availability check.
        /// </summary>
        private TypeReferenceExpression GetConstType(DevExpress.CodeRush.StructuralParser.DefineDirective define) {
            Expression expr = GetDefineExpression(define);
            PrimitiveExpression primitiveExp = expr as PrimitiveExpression;
            if (primitiveExp != null && CodeRush.Language.IsCPlusPlus)
                return GetPrimitiveNativeType(primitiveExp);
            return new TypeReferenceExpression(CodeRush.Refactoring.GetExpressionTypeName(expr));
        }

        private SnippetExpression GetConstValue(DevExpress.CodeRush.StructuralParser.DefineDirective define) {
            // Wrapping the raw body text as a snippet writes the value exactly as typed instead of
            // regenerating it from the parse.
            return new SnippetExpression(define.Expression);
        }

        private Expression GetDefineExpression(DevExpress.CodeRush.StructuralParser.DefineDirective define) {
            String line = define.Expression;

            // Parses the body text on its own and returns null when it is not an expression. The
            // parsed tree is then placed under the directive.
            Expression expr = CodeRush.Language.ParseExpression(line);
            if (expr != null) {
                expr.SetParent(define);
                return expr;
            }
            return null;
        }

        private TypeReferenceExpression GetPrimitiveNativeType(PrimitiveExpression primitiveExp) {
            // A string literal body yields a char pointer type. Other primitives fall back to the
            // inferred type name.
            if (primitiveExp.PrimitiveType == PrimitiveType.String) {
                return new TypeReferenceExpression(new TypeReferenceExpression("char"), TypeReferenceType.Pointer);
            }
            return new TypeReferenceExpression(CodeRush.Refactoring.GetExpressionTypeName(primitiveExp));
        }

        #endregion
        #region Apply Refactoring

        /// <summary>
        /// Generates the code before deleting anything, so an empty result leaves the directive in
        /// place. The new text goes in at the position where the directive began.
        /// </summary>
        private void UseConst(TextDocument document, DevExpress.CodeRush.StructuralParser.DefineDirective define) {
            if (document == null || define == null)
                return;

            string code = GenerateConstant(define);
            if (CodeRush.StrUtil.IsNullOrEmpty(code)) {
                Log.SendErrorWithStackTrace("Can't generate const code.");
                return;
            }

            SourceRange sr = define.Range.Clone();
            document.DeleteText(sr);
            document.InsertText(sr.Start, code);
        }

        /// <summary>
        /// Logs and stops when either argument is null, then delegates; UseConst repeats the null
        /// checks without logging.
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
            UseConst(document, define);
        }
        #endregion
        #region ZenmeRix event handlers
        private void rpUseConst_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Only documents whose language id is exactly C/C++ get this refactoring.
            ea.Handled = ea.LanguageID == "C/C++";
        }

        private void rpUseConst_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// Reads the active define again at apply time instead of reusing the one seen by the
        /// availability check.
        /// </summary>
        private void rpUseConst_Apply(object sender, ApplyRefactoringEventArgs ea) {
            DevExpress.CodeRush.StructuralParser.DefineDirective define = CodeRush.Source.ActiveDefineDirective;
            ApplyRefactoring(ea.TextDocument, define);
        }

        /// <summary>
        /// Previews the generated const at the top of the directive's range and strikes through the
        /// directive, matching what Apply does. Nothing is shown when no define is active.
        /// </summary>
        private void rpUseConst_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            DevExpress.CodeRush.StructuralParser.DefineDirective define = CodeRush.Source.ActiveDefineDirective;
            if (define == null)
                return;

            SourceRange sr = define.Range.Clone();
            String code = GenerateConstant(define);

            ea.AddCodePreview(sr.Top, code);
            ea.AddStrikethrough(sr);
        }
        #endregion
    }
}
