/*
 * Connects one CodeRush refactoring provider, "Combine Conditionals", to two underlying
 * refactorings and sends each provider event to whichever one applies at the caret. The
 * availability check asks the combine refactoring first and the consolidate refactoring second. It
 * stores the first one that reports anything other than None in a shared field. Apply, preview
 * preparation and preview painting then switch on that field, so an availability check must run
 * before them; while the field is None they do nothing. Both refactoring objects are created on
 * first use through their properties, and hiding a preview reaches each one already created.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System.ComponentModel;
using System.Drawing;

namespace Refactor_CombineConditionals
{
    public class FlattenConditional : StandardPlugIn
    {
        #region Private Fields
        /// <summary>
        /// Holds the refactoring chosen by the most recent availability check, for the apply and
        /// preview handlers to read; it is None after a check where neither refactoring was
        /// available or the view, document or active code was missing.
        /// </summary>
        private CombineConditionalsStructure _RefactoringStructure;
        /// <summary>
        /// Stays null until the CombineConditionals property is first read; HidePreview skips it
        /// while it is null.
        /// </summary>
        private CombineConditionalsRefactoring _CombineConditionals;
        /// <summary>
        /// Stays null until the ConsolidateConditionals property is first read; HidePreview skips
        /// it while it is null.
        /// </summary>
        private ConsolidateConditionalsRefactoring _ConsolidateConditionals;
        private RefactoringProvider rpCombineConditionals;
        private IContainer components = null;
        #endregion

        public FlattenConditional()
        {
            // Creates the provider and subscribes this class's handlers to its availability,
            // language, apply and preview events.
            InitializeComponent();
        }

        #region Override Methods

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            rpCombineConditionals = new RefactoringProvider(components);
            ((ISupportInitialize)(this.rpCombineConditionals)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // rpCombineConditionals
            // 
            this.rpCombineConditionals.ActionHintText = "Combine Conditionals";
            this.rpCombineConditionals.ApplicationSphere.CodeMoving = true;
            this.rpCombineConditionals.ApplicationSphere.CodeSimplification = true;
            this.rpCombineConditionals.ApplicationSphere.MemberSignature = false;
            this.rpCombineConditionals.AutoActivate = true;
            this.rpCombineConditionals.AutoUndo = true;
            this.rpCombineConditionals.CodeIssueMessage = null;
            this.rpCombineConditionals.Description = "Combines current and previous conditionals into single one.";
            this.rpCombineConditionals.Image = null;
            this.rpCombineConditionals.NeedsSelection = false;
            this.rpCombineConditionals.ParentMenu = null;
            this.rpCombineConditionals.ProviderName = "Combine Conditionals";
            this.rpCombineConditionals.Register = true;
            this.rpCombineConditionals.RequiresSubMenuChoice = false;
            this.rpCombineConditionals.SupportsAsyncMode = false;
            this.rpCombineConditionals.CheckAvailability += new CheckAvailabilityEventHandler(this.prFlattenConditional_CheckAvailability);
            this.rpCombineConditionals.LanguageSupported += new LanguageSupportedEventHandler(this.rpCombineConditionals_LanguageSupported);
            this.rpCombineConditionals.Apply += new ApplyRefactoringEventHandler(this.prFlattenConditional_Apply);
            this.rpCombineConditionals.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpFlattenConditional_PreparePreview);
            this.rpCombineConditionals.HidePreview += new HideRefactoringPreviewEventHandler(this.rpFlattenConditional_HidePreview);
            ((ISupportInitialize)(this.rpCombineConditionals)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region Main Operations

        #region Refactoring Initialization

        private void InitializeCombineConditionalsRefactoring()
        {
            _CombineConditionals = new CombineConditionalsRefactoring();
        }

        private void InitializeConsolidateConditionalsRefactoring()
        {
            _ConsolidateConditionals = new ConsolidateConditionalsRefactoring();
        }
        #endregion

        #region Checking of availability
        /// <summary>
        /// Any value other than None counts as available here.
        /// </summary>
        private bool IsNotAvailable(RefactoringAvailability availability)
        {
            return availability == RefactoringAvailability.None;
        }

        /// <summary>
        /// Returns true when the combine refactoring is available for the context, and passes back
        /// its Name and Description as menu and hint text; otherwise both texts come back empty.
        /// </summary>
        private bool TryCombineConditionals(RefactoringContext context, out string menuText, out string hintText)
        {
            menuText = string.Empty;
            hintText = string.Empty;
            RefactoringAvailability availability = CombineConditionals.CheckAvailability(context);
            if (IsNotAvailable(availability))
                return false;
            menuText = CombineConditionals.Name;
            hintText = CombineConditionals.Description;
            return true;
        }

        /// <summary>
        /// Works like TryCombineConditionals, but for the consolidate refactoring.
        /// </summary>
        private bool TryConsolidateConditionals(RefactoringContext context, out string menuText, out string hintText)
        {
            menuText = string.Empty;
            hintText = string.Empty;
            RefactoringAvailability availability = ConsolidateConditionals.CheckAvailability(context);
            if (IsNotAvailable(availability))
                return false;
            menuText = ConsolidateConditionals.Name;
            hintText = ConsolidateConditionals.Description;
            return true;
        }

        /// <summary>
        /// Combine is tried first, so when both refactorings are available only combine is offered;
        /// on failure, including a null context, structure is None and both texts are empty.
        /// </summary>
        private bool CheckAvailability(RefactoringContext context, out CombineConditionalsStructure structure, out string menuText, out string hintText)
        {
            menuText = string.Empty;
            hintText = string.Empty;
            structure = CombineConditionalsStructure.None;
            if (context == null)
                return false;

            if (TryCombineConditionals(context, out menuText, out hintText))
            {
                structure = CombineConditionalsStructure.CombineConditionals;
                return true;
            }
            // Runs only when combine is unavailable, and overwrites the empty texts that check
            // left behind.
            if (TryConsolidateConditionals(context, out menuText, out hintText))
            {
                structure = CombineConditionalsStructure.ConsolidateConditionals;
                return true;
            }
            return false;
        }
        #endregion

        #region Execution

        /// <summary>
        /// Returns without changes when the context lacks a view, document or active element, or
        /// when the stored choice is None.
        /// </summary>
        private void ApplyCombineConditionals(RefactoringContext context)
        {
            TextView view = context.View;
            TextDocument document = context.Document;
            LanguageElement element = context.CodeActive;
            if (view == null || document == null || element == null)
                return;

            switch (_RefactoringStructure)
            {
                case CombineConditionalsStructure.CombineConditionals:
                    CombineConditionals.Execute(context);
                    break;
                case CombineConditionalsStructure.ConsolidateConditionals:
                    ConsolidateConditionals.Execute(context);
                    break;
            }
        }

        /// <summary>
        /// Passes editor painting to the chosen refactoring's preview painter; with None nothing is
        /// drawn.
        /// </summary>
        private void PaintForeground(EditorPaintEventArgs ea)
        {
            switch (_RefactoringStructure)
            {
                case CombineConditionalsStructure.CombineConditionals:
                    CombineConditionals.DoPaintPreview(ea);
                    break;
                case CombineConditionalsStructure.ConsolidateConditionals:
                    ConsolidateConditionals.DoPaintPreview(ea);
                    break;
            }
        }

        private void PreparePreview(PrepareContentPreviewEventArgs ea)
        {
            // Keeps this default in the None case, where neither refactoring prepares a preview.
            bool foundIssues = false;
            switch (_RefactoringStructure)
            {
                case CombineConditionalsStructure.CombineConditionals:
                    CombineConditionals.DoPrepareForPreview(ea, out foundIssues);
                    break;
                case CombineConditionalsStructure.ConsolidateConditionals:
                    ConsolidateConditionals.DoPrepareForPreview(ea, out foundIssues);
                    break;
            }
        }

        /// <summary>
        /// Hides the preview on each instance that exists, whatever the stored choice, because the
        /// choice may have changed since the preview was prepared; reading the fields directly
        /// avoids creating an instance just to hide it.
        /// </summary>
        private void HidePreview(HideContentPreviewEventArgs ea)
        {
            if (_CombineConditionals != null)
                _CombineConditionals.DoHidePreview(ea);
            if (_ConsolidateConditionals != null)
                _ConsolidateConditionals.DoHidePreview(ea);
        }
        #endregion
        #endregion

        #region Refactorings Event Handling
        private void prFlattenConditional_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Sets Handled when either refactoring supports the language; reading both properties
            // creates both instances.
            ea.Handled = CombineConditionals.LanguageSupported(ea.LanguageID) || ConsolidateConditionals.LanguageSupported(ea.LanguageID);
        }

        private void prFlattenConditional_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Starts at None so that each early return below leaves the refactoring unavailable.
            ea.Availability = RefactoringAvailability.None;

            if (CodeRush.Language.IsRazorView)
                return;

            // Clears the choice before the checks so that a failed check cannot leave an earlier
            // choice for Apply or the preview.
            _RefactoringStructure = CombineConditionalsStructure.None;
            if (ea.TextView == null || ea.TextDocument == null || ea.CodeActive == null)
                return;

            RefactoringContext context = new RefactoringContext(ea);

            string menuText, hintText;
            // Writes the choice straight into the shared field that Apply and the preview handlers
            // read.
            if (!CheckAvailability(context, out _RefactoringStructure, out menuText, out hintText))
                return;

            ea.MenuCaption = menuText;
            // Reuses the menu text, the refactoring's Name, as the hint caption; its Description
            // becomes the hint text.
            ea.HintCaption = menuText;
            ea.HintText = hintText;
            ea.Availability = RefactoringAvailability.Available;
        }

        private void prFlattenConditional_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // Builds a new context from the apply arguments, while the refactoring to run still
            // comes from _RefactoringStructure.
            RefactoringContext context = new RefactoringContext(ea);
            ApplyCombineConditionals(context);
        }

        private void rpFlattenConditional_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea);
        }

        private void rpFlattenConditional_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            HidePreview(ea);
        }

        #endregion

        private CombineConditionalsRefactoring CombineConditionals
        {
            // Builds the instance on the first read and returns that same instance on each later
            // read.
            get { if (_CombineConditionals == null) InitializeCombineConditionalsRefactoring(); return _CombineConditionals; }
        }

        private ConsolidateConditionalsRefactoring ConsolidateConditionals
        {
            get { if (_ConsolidateConditionals == null) InitializeConsolidateConditionalsRefactoring(); return _ConsolidateConditionals; }
        }

        private void rpCombineConditionals_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Lets the product manager decide language support by the provider's name, not the
            // refactorings themselves.
            ea.Handled = ProductManager.IsLanguageSupported(rpCombineConditionals.ProviderName, ea.LanguageID);
        }

    }
}
