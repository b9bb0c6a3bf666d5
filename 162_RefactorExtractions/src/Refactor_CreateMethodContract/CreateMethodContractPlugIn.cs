/*
 * Hosts the "Add Contract" command and the contract providers it offers. The constructor creates
 * every component, replaces placeholder text with resource strings, and then binds each contract
 * provider to a refactoring object. When the command is checked for availability, every currently
 * available contract provider becomes a submenu item. On apply, the chosen item's provider name is
 * looked up among all registered providers, and the match is executed. The exit, throw-exceptions
 * and assertion refactorings are created on first use. Add-contract settings are cached in a
 * static field that is loaded lazily, reloaded when its options page changes, and cleared on
 * finalize.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.Refactor.Core;

namespace Refactor_CreateMethodContract
{
    public class CreateMethodContractPlugIn : StandardPlugIn
    {
        #region Fields
        private ExitMethodRefactoring _Exit = null;
        private ThrowExceptionsRefactoring _ThrowExceptions = null;
        private AssertionRefactoring _Assertion = null;
        private DevExpress.CodeRush.Core.ContractProvider cpExitMethod;
        private DevExpress.CodeRush.Core.ContractProvider cpThrowExceptions;
        private DevExpress.CodeRush.Core.ContractProvider cpAssertion;
        private DevExpress.CodeRush.Core.ContractProvider cpCheckOut;
        private DevExpress.CodeRush.PlugInCore.ActionHint ahContract;
        private DevExpress.CodeRush.Core.CodeProvider cpAddContract;
        private DevExpress.CodeRush.Core.ContractProvider cpContractAssert;
        private DevExpress.CodeRush.Core.ContractProvider cpContractEnsures;
        private DevExpress.CodeRush.Core.ContractProvider cpContractAssume;
        private DevExpress.CodeRush.Core.ContractProvider cpContractInvariant;
        private DevExpress.CodeRush.Core.ContractProvider cpContractRequires;
        private DevExpress.CodeRush.Core.ContractProvider cpGuardArgumentNotNull;
        private System.ComponentModel.IContainer components;
        #endregion

        /// <summary>
        /// The order of these calls is required. InitializeComponent creates the providers and the
        /// action hint, and the two calls after it dereference those fields, so running either one
        /// first would throw a NullReferenceException.
        /// </summary>
        public CreateMethodContractPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
            InitializeRefactoringWrappers();
        }
        #region LoadUserInterfaceText
        /// <summary>
        /// Overwrites the designer placeholders (such as "$Add Contract") and empty descriptions
        /// with resource strings. Only the add-contract provider, four contract providers and the
        /// action hint receive text here; the remaining contract providers keep the empty
        /// descriptions set in InitializeComponent.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            cpAddContract.Description = DevExpress.Refactor.Core.UI.AddContract.Description;
            cpAddContract.DisplayName = DevExpress.Refactor.Core.UI.AddContract.Name;
            cpAssertion.DisplayName = DevExpress.Refactor.Core.UI.UseParameterAssertionsContract.Name;
            cpAssertion.Description = DevExpress.Refactor.Core.UI.UseParameterAssertionsContract.Description;
            cpExitMethod.DisplayName = DevExpress.Refactor.Core.UI.ExitMethodContract.Name;
            cpExitMethod.Description = DevExpress.Refactor.Core.UI.ExitMethodContract.Description;
            cpThrowExceptions.DisplayName = DevExpress.Refactor.Core.UI.ThrowExceptionsContract.Name;
            cpThrowExceptions.Description = DevExpress.Refactor.Core.UI.ThrowExceptionsContract.Description;
            cpCheckOut.DisplayName = DevExpress.Refactor.Core.UI.AddContractOutParameters.Name;
            cpCheckOut.Description = DevExpress.Refactor.Core.UI.AddContractOutParameters.Description;
            ahContract.Feature = SharedText.Refactoring;
            ahContract.Text = DevExpress.Refactor.Core.UI.AddContract.Name;
        }
        #endregion

        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        /// <summary>
        /// Clearing the static cache makes the next read of AddContractSettings load fresh values
        /// from options storage.
        /// </summary>
        public override void FinalizePlugIn()
        {
            _AddContractSettings = null;
            base.FinalizePlugIn();
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Creates every provider inside one container, so disposing the container disposes them
        /// all, and brackets the property assignments with BeginInit/EndInit. The add-contract
        /// provider is the only one with event handlers, AutoUndo enabled and async support. The
        /// ProviderName strings set here are the keys that GetContractProviderByName matches on
        /// when applying.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateMethodContractPlugIn));
            this.ahContract = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.cpExitMethod = new DevExpress.CodeRush.Core.ContractProvider(this.components);
            this.cpThrowExceptions = new DevExpress.CodeRush.Core.ContractProvider(this.components);
            this.cpAssertion = new DevExpress.CodeRush.Core.ContractProvider(this.components);
            this.cpCheckOut = new DevExpress.CodeRush.Core.ContractProvider(this.components);
            this.cpAddContract = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpContractAssert = new DevExpress.CodeRush.Core.ContractProvider(this.components);
            this.cpContractEnsures = new DevExpress.CodeRush.Core.ContractProvider(this.components);
            this.cpContractAssume = new DevExpress.CodeRush.Core.ContractProvider(this.components);
            this.cpContractInvariant = new DevExpress.CodeRush.Core.ContractProvider(this.components);
            this.cpContractRequires = new DevExpress.CodeRush.Core.ContractProvider(this.components);
            this.cpGuardArgumentNotNull = new DevExpress.CodeRush.Core.ContractProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ahContract)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpExitMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpThrowExceptions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpAssertion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpCheckOut)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpAddContract)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpContractAssert)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpContractEnsures)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpContractAssume)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpContractInvariant)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpContractRequires)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpGuardArgumentNotNull)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // ahContract
            // 
            this.ahContract.Color = System.Drawing.Color.Red;
            this.ahContract.Feature = "Refactoring";
            this.ahContract.OptionsPath = null;
            this.ahContract.ResetDisplayCountOnStartup = false;
            this.ahContract.Text = "$Add Contract";
            // 
            // cpExitMethod
            // 
            this.cpExitMethod.ActionHintText = "";
            this.cpExitMethod.AutoActivate = true;
            this.cpExitMethod.AutoUndo = false;
            this.cpExitMethod.CodeIssueMessage = null;
            this.cpExitMethod.Description = "";
            this.cpExitMethod.NeedsSelection = false;
            this.cpExitMethod.ProviderName = "Exit Method";
            this.cpExitMethod.Register = true;
            this.cpExitMethod.SupportsAsyncMode = false;
            // 
            // cpThrowExceptions
            // 
            this.cpThrowExceptions.ActionHintText = "";
            this.cpThrowExceptions.AutoActivate = true;
            this.cpThrowExceptions.AutoUndo = false;
            this.cpThrowExceptions.CodeIssueMessage = null;
            this.cpThrowExceptions.Description = "";
            this.cpThrowExceptions.NeedsSelection = false;
            this.cpThrowExceptions.ProviderName = "Throw Exceptions";
            this.cpThrowExceptions.Register = true;
            this.cpThrowExceptions.SupportsAsyncMode = false;
            // 
            // cpAssertion
            // 
            this.cpAssertion.ActionHintText = "";
            this.cpAssertion.AutoActivate = true;
            this.cpAssertion.AutoUndo = false;
            this.cpAssertion.CodeIssueMessage = null;
            this.cpAssertion.Description = "";
            this.cpAssertion.NeedsSelection = false;
            this.cpAssertion.ProviderName = "Assertion";
            this.cpAssertion.Register = true;
            this.cpAssertion.SupportsAsyncMode = false;
            // 
            // cpCheckOut
            // 
            this.cpCheckOut.ActionHintText = "";
            this.cpCheckOut.AutoActivate = true;
            this.cpCheckOut.AutoUndo = false;
            this.cpCheckOut.CodeIssueMessage = null;
            this.cpCheckOut.Description = "";
            this.cpCheckOut.NeedsSelection = false;
            this.cpCheckOut.ProviderName = "Out Parameters";
            this.cpCheckOut.Register = true;
            this.cpCheckOut.SupportsAsyncMode = false;
            // 
            // cpAddContract
            // 
            this.cpAddContract.ActionHintText = "";
            this.cpAddContract.AutoActivate = true;
            this.cpAddContract.AutoUndo = true;
            this.cpAddContract.CodeIssueMessage = null;
            this.cpAddContract.Description = "$Add a contract for the current caret position.";
            this.cpAddContract.NeedsSelection = false;
            this.cpAddContract.ProviderName = "Add Contract";
            this.cpAddContract.Register = true;
            this.cpAddContract.SupportsAsyncMode = true;
            this.cpAddContract.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpCreateMethodContract_CheckAvailability);
            this.cpAddContract.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpCreateMethodContract_LanguageSupported);
            this.cpAddContract.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpCreateMethodContract_Apply);
            // 
            // cpContractAssert
            // 
            this.cpContractAssert.ActionHintText = "";
            this.cpContractAssert.AutoActivate = true;
            this.cpContractAssert.AutoUndo = false;
            this.cpContractAssert.CodeIssueMessage = null;
            this.cpContractAssert.Description = "";
            this.cpContractAssert.NeedsSelection = false;
            this.cpContractAssert.ProviderName = "Contract Assert";
            this.cpContractAssert.Register = true;
            this.cpContractAssert.SupportsAsyncMode = false;
            // 
            // cpContractEnsures
            // 
            this.cpContractEnsures.ActionHintText = "";
            this.cpContractEnsures.AutoActivate = true;
            this.cpContractEnsures.AutoUndo = false;
            this.cpContractEnsures.CodeIssueMessage = null;
            this.cpContractEnsures.Description = "";
            this.cpContractEnsures.NeedsSelection = false;
            this.cpContractEnsures.ProviderName = "Contract Ensures";
            this.cpContractEnsures.Register = true;
            this.cpContractEnsures.SupportsAsyncMode = false;
            // 
            // cpContractAssume
            // 
            this.cpContractAssume.ActionHintText = "";
            this.cpContractAssume.AutoActivate = true;
            this.cpContractAssume.AutoUndo = false;
            this.cpContractAssume.CodeIssueMessage = null;
            this.cpContractAssume.Description = "";
            this.cpContractAssume.NeedsSelection = false;
            this.cpContractAssume.ProviderName = "Contract Assume";
            this.cpContractAssume.Register = true;
            this.cpContractAssume.SupportsAsyncMode = false;
            // 
            // cpContractInvariant
            // 
            this.cpContractInvariant.ActionHintText = "";
            this.cpContractInvariant.AutoActivate = true;
            this.cpContractInvariant.AutoUndo = false;
            this.cpContractInvariant.CodeIssueMessage = null;
            this.cpContractInvariant.Description = "";
            this.cpContractInvariant.NeedsSelection = false;
            this.cpContractInvariant.ProviderName = "Contract Invariant";
            this.cpContractInvariant.Register = true;
            this.cpContractInvariant.SupportsAsyncMode = false;
            // 
            // cpContractRequires
            // 
            this.cpContractRequires.ActionHintText = "";
            this.cpContractRequires.AutoActivate = true;
            this.cpContractRequires.AutoUndo = false;
            this.cpContractRequires.CodeIssueMessage = null;
            this.cpContractRequires.Description = "";
            this.cpContractRequires.NeedsSelection = false;
            this.cpContractRequires.ProviderName = "Contract Requires";
            this.cpContractRequires.Register = true;
            this.cpContractRequires.SupportsAsyncMode = false;
            // 
            // cpGuardArgumentNotNull
            // 
            this.cpGuardArgumentNotNull.ActionHintText = "";
            this.cpGuardArgumentNotNull.AutoActivate = true;
            this.cpGuardArgumentNotNull.AutoUndo = false;
            this.cpGuardArgumentNotNull.CodeIssueMessage = null;
            this.cpGuardArgumentNotNull.Description = "";
            this.cpGuardArgumentNotNull.NeedsSelection = false;
            this.cpGuardArgumentNotNull.ProviderName = "Guard.ArgumentNotNull";
            this.cpGuardArgumentNotNull.Register = true;
            this.cpGuardArgumentNotNull.SupportsAsyncMode = false;
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.CreateMethodContractPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.ahContract)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpExitMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpThrowExceptions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpAssertion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpCheckOut)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpAddContract)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpContractAssert)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpContractEnsures)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpContractAssume)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpContractInvariant)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpContractRequires)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpGuardArgumentNotNull)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Each wrapper pairs a provider with the refactoring it runs. The first three refactorings
        /// come through lazy properties, which forces their creation here; the others are new
        /// instances.
        /// </summary>
        private void InitializeRefactoringWrappers()
        {
            new BaseRefactoringWrapper(cpExitMethod, Exit, true);
            new BaseRefactoringWrapper(cpThrowExceptions, ThrowExceptions, true);
            new BaseRefactoringWrapper(cpAssertion, Assertion, true);
            new BaseRefactoringWrapper(cpCheckOut, new OutParametersRefactoring(), true);

            new BaseRefactoringWrapper(cpContractAssert, new ContractAssertRefactoring(), true);
            new BaseRefactoringWrapper(cpContractAssume, new ContractAssumeRefactoring(), true);
            new BaseRefactoringWrapper(cpContractEnsures, new ContractEnsuresRefactoring(), true);
            new BaseRefactoringWrapper(cpContractInvariant, new ContractInvariantRefactoring(), true);
            new BaseRefactoringWrapper(cpContractRequires, new ContractRequiresRefactoring(), true);
            new BaseRefactoringWrapper(cpGuardArgumentNotNull, new GuardArgumentNotNullContract(), true);
        }

        #region InitializeExitRefactoring
        /// <summary>
        /// Called only from the Exit getter when its field is still null.
        /// </summary>
        private void InitializeExitRefactoring()
        {
             _Exit = new ExitMethodRefactoring();
        }
        #endregion
        #region InitializeThrowExceptionsRefactoring
        private void InitializeThrowExceptionsRefactoring()
        {
             _ThrowExceptions = new ThrowExceptionsRefactoring();
        }

        #endregion

        #region InitializeAssertionRefactoring
        private void InitializeAssertionRefactoring()
        {
             _Assertion = new AssertionRefactoring();
        }
        #endregion
        #endregion

        #region Internal methods
        /// <summary>
        /// Searches every registered contract provider, not only the ones in this plug-in, and
        /// compares names with an ordinal, case-sensitive ==. It returns the first match, or null
        /// when no provider has that name.
        /// </summary>
        private ContractProvider GetContractProviderByName(string name)
        {
            foreach (ContractProvider provider in CodeRush.Contract.ContractProviders)
                if (provider.ProviderName == name) 
                    return provider;
            return null;
        }
        #endregion

        #region IntroduceRefactoringMethodParameterProperties
        /// <summary>
        /// Creates the refactoring on first read and returns the same instance afterwards.
        /// </summary>
        private ExitMethodRefactoring Exit
        {
            get
            {
                if (_Exit == null)
                    InitializeExitRefactoring();
                return _Exit;
            }
        }
        private ThrowExceptionsRefactoring ThrowExceptions
        {
            get
            {
                if (_ThrowExceptions == null)
                    InitializeThrowExceptionsRefactoring();
                return _ThrowExceptions;
            }
        }
        private AssertionRefactoring Assertion
        {
            get
            {
                if (_Assertion == null)
                    InitializeAssertionRefactoring();
                return _Assertion;
            }
        }
        #endregion

        /// <summary>
        /// Handled is reset to false first, so every language other than the three listed IDs is
        /// rejected.
        /// </summary>
        private void cpCreateMethodContract_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = false;
            if (ea.LanguageID == "CSharp" || ea.LanguageID == "Basic" || ea.LanguageID == "C/C++")
            {
                ea.Handled = true;
            }
        }

        /// <summary>
        /// Starts as NotAvailable and becomes Available as soon as one provider is listed, so an
        /// empty set leaves the command unavailable and with no submenu. Each item carries its
        /// provider, which Apply reads back through SelectedSubMenuItem.Provider.
        /// </summary>
        private void cpCreateMethodContract_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Availability = RefactoringAvailability.NotAvailable;
            foreach (ContractProvider provider in CodeRush.Contract.AvailableContractProviders)
            {
                ea.Availability = RefactoringAvailability.Available;
                ea.AddSubMenuItem(provider.DisplayName, provider.DisplayName, provider.Description).SetProvider(provider);
            }
        }

        /// <summary>
        /// Returns silently when there is no selected item or no provider. A name that matches no
        /// registered provider is logged, and any exception is swallowed and logged as a generic
        /// failure. The command deactivates itself before executing the chosen provider.
        /// </summary>
        private void cpCreateMethodContract_Apply(object sender, ApplyContentEventArgs ea)
        {
            try
            {
                if (ea.SelectedSubMenuItem == null)
                    return;
                ContentProvider item = ea.SelectedSubMenuItem.Provider;
                if (item == null)
                    return;

                ContractProvider contract = GetContractProviderByName(item.ProviderName);
                if (contract != null)
                {
                    cpAddContract.Deactivate();
                    contract.Execute();
                }
                else
                    DevExpress.Refactor.Diagnostics.Log.SendError(string.Format("ContractProvider {0} was not found.", item.ProviderName));
            }
            catch
            {
                DevExpress.Refactor.Diagnostics.Log.SendError("Add Contract: can not make refactoring.");
            }
        }

        /// <summary>
        /// Reloads only when the add-contract page is among the changed pages; changes to any other
        /// page leave the cached settings untouched.
        /// </summary>
        private void CreateMethodContractPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptAddContract)))
                _AddContractSettings = Refactor_CreateMethodContract.AddContractSettings.LoadFrom(OptAddContract.Storage);
        }

        #region AddContractSettings
        /// <summary>
        /// Static, so every instance of the plug-in shares one cached value; null means the
        /// settings have not been loaded yet.
        /// </summary>
        static AddContractSettings _AddContractSettings = null;
        public static AddContractSettings AddContractSettings
        {
            get
            {
                if (_AddContractSettings == null)
                    _AddContractSettings = Refactor_CreateMethodContract.AddContractSettings.LoadFrom(OptAddContract.Storage);
                return _AddContractSettings;
            }
        }
        #endregion
    }
}
