/*
 * Registers a refactoring provider that splits a local variable with several assignments, and
 * drives it from editor events. One SplitRefactoring instance is cached per activated text
 * document. It is created on activation and dropped on deactivation, or when its own document
 * closes. The availability check sets up the cached instance when the caret is on an assignment.
 * Preview reads its declaration point, declaration code and reference ranges. Apply runs only for
 * the same view, where it sets up the instance again and executes it, with the provider active for
 * the duration.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable
{
  public class SplitTemporaryVariablePlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
  {
    // ZenmeRix-generated fields and objects
    private DevExpress.Refactor.Core.RefactoringProvider rpSplitVariable;

    /// <summary>
    /// Every handler checks this for null before use, because it is missing whenever no text
    /// document is active.
    /// </summary>
    private SplitRefactoring _Refactoring;
    private DevExpress.CodeRush.PlugInCore.ActionHint ahSplit;
    private System.ComponentModel.IContainer components;

    public SplitTemporaryVariablePlugIn()
    {
      //
      // ZenmeRix requires this call.
      //
      InitializeComponent();

      // Must run after InitializeComponent, which creates rpSplitVariable; the text loaded here
      // replaces the placeholder description and hint text set by the designer.
      LoadUserInterfaceText();
    }

    #region LoadUserInterfaceText

    private void LoadUserInterfaceText()
    {
      rpSplitVariable.Description = DevExpress.Refactor.Core.UI.SplitTemporaryVariable.Description;
      rpSplitVariable.DisplayName = DevExpress.Refactor.Core.UI.SplitTemporaryVariable.Name;
      rpSplitVariable.ActionHintText = DevExpress.Refactor.Core.UI.SplitTemporaryVariable.ActionHintText;
    }
    #endregion

    #region Plugin Events

    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }

    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.rpSplitVariable = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      this.ahSplit = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpSplitVariable)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ahSplit)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpSplitVariable
      // 
      this.rpSplitVariable.ActionHintText = "";
      this.rpSplitVariable.AutoActivate = true;
      this.rpSplitVariable.AutoUndo = true;
      this.rpSplitVariable.Description = "$Splits a local variable which has too many assignments, declaring a new local a" +
          "t the first new assignment following the first reference.";
      this.rpSplitVariable.ProviderName = "Split Temporary Variable";
      this.rpSplitVariable.Register = true;
      this.rpSplitVariable.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSplitVariable_CheckAvailability);
      this.rpSplitVariable.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSplitVariable_PreparePreview);
      this.rpSplitVariable.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpSplitVariable_LanguageSupported);
      this.rpSplitVariable.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSplitVariable_Execute);
      // 
      // ahSplit
      // 
      this.ahSplit.Color = System.Drawing.Color.Red;
      this.ahSplit.Feature = "$Refactoring";
      this.ahSplit.OptionsPath = null;
      this.ahSplit.ResetDisplayCountOnStartup = false;
      this.ahSplit.Text = "$Split Variable";
      this.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.SplitTemporaryVariablePlugIn_DocumentClosing);
      this.TextDocumentActivated += new DevExpress.CodeRush.Core.TextDocumentEventHandler(this.SplitTemporaryVariablePlugIn_TextDocumentActivated);
      this.TextDocumentDeactivated += new DevExpress.CodeRush.Core.TextDocumentEventHandler(this.SplitTemporaryVariablePlugIn_TextDocumentDeactivated);
      ((System.ComponentModel.ISupportInitialize)(this.rpSplitVariable)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ahSplit)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion

    #region ApplyRefactoring

    private void ApplyRefactoring(TextView textView)
    {
      // Sets up the refactoring again against the view being applied to before executing, using
      // the same false argument as the availability check.
      _Refactoring.Initialize(textView, false);
      _Refactoring.Execute();
    }
    #endregion

    #region Provider Events

    private void rpSplitVariable_LanguageSupported(LanguageSupportedEventArgs ea)
    {
      // Only these three language IDs enable the provider; any other language leaves Handled
      // false.
      ea.Handled = ((ea.LanguageID == "CSharp") ||
        (ea.LanguageID == "C/C++") || (ea.LanguageID == "Basic"));
    }

    private void rpSplitVariable_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
    {
      #region initial check and then reset availability
      
      // Reset first so that every early return and the catch below leave the refactoring
      // unavailable.
      ea.Availability = DevExpress.CodeRush.Core.RefactoringAvailability.None;

      // the refactoring is not available when UI is not loaded
      if (_Refactoring == null
        || CodeRush.Source == null)
      {
        return;
      }
      #endregion

      try
      {
        if (InformationUtils.GetActiveMember(ea.CodeActive) == null)
        {
          return;
        }
        // Initialize runs only after both checks pass, and IsAvailable is read only after
        // Initialize.
        if (InformationUtils.CaretIsOnAssignment(ea.CodeActive, ea.Caret))
        {
          _Refactoring.Initialize(ea.TextView, false);

          // if the declaration and code reference validates the document,
          // then lets then this refactoring become available.
          if (_Refactoring.IsAvailable)
          {
            ea.Availability = DevExpress.CodeRush.Core.RefactoringAvailability.Available;
          }
        }
      }
      catch
      {
        ea.Availability = DevExpress.CodeRush.Core.RefactoringAvailability.None;
      }
    }

    private void rpSplitVariable_Execute(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
    {
      #region initial check
      
      TextView textView = ea.TextView;
      // following instructions are not ready to execute;
      if (_Refactoring == null
        || _Refactoring.ActiveView != textView)
      {
        return;
      }
      #endregion

      rpSplitVariable.Activate();
      // The finally block pairs Activate with Deactivate even when the refactoring throws.
      try
      {
        ApplyRefactoring(textView);
      }
      finally
      {
        rpSplitVariable.Deactivate();
      }
    }


    #endregion

    #region UI Events

    private void SplitTemporaryVariablePlugIn_DocumentClosing(DocumentEventArgs ea)
    {
      // Only a refactoring tied to the closing document is dropped; one set up for another
      // document is kept.
      if (_Refactoring != null && _Refactoring.ActiveDocument == ea.Document)
      {
        _Refactoring = null;
      }
    }

    private void SplitTemporaryVariablePlugIn_TextDocumentDeactivated(TextDocumentEventArgs e)
    {
      _Refactoring = null;
    }

    private void SplitTemporaryVariablePlugIn_TextDocumentActivated(TextDocumentEventArgs e)
    {
      if (_Refactoring == null)
      {
        _Refactoring = new SplitRefactoring();
      }
      else
      {
        _Refactoring = null;
        _Refactoring = new SplitRefactoring();
      }
    }
    #endregion

    private void rpSplitVariable_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
    {
      if (_Refactoring == null)
        return;

      if (InformationUtils.GetActiveMember(ea.CodeActive) == null)
        return;

      // Nothing is previewed without reference ranges; with them, the new declaration is shown at
      // its point and each range gets an insert marker at its top plus a strikethrough, so two
      // ranges give two markers and two strikethroughs.
      ArrayList refs = _Refactoring.ReferenceRanges;

      if (refs == null || refs.Count == 0)
        return;

      ea.AddCodePreview(_Refactoring.DeclarationPoint, _Refactoring.DeclarationCode, true);

      for (int rangeIndex = 0; rangeIndex < refs.Count; rangeIndex++)
      {
        SourceRange range = (SourceRange)refs[rangeIndex];
        ea.AddInsertSymbol(range.Top);
        ea.AddStrikethrough(range);
      }
    }
  }
}
