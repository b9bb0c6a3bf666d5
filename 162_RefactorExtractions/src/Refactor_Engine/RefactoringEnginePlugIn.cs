/*
 * A refactoring plug-in that registers itself with CodeRush as the refactoring engine and exposes
 * the available refactorings through one smart tag provider. The provider's availability checks,
 * item lists and content-provider lists are all passed on to CodeRush.Refactoring. The actions
 * declared in InitializeComponent each turn into a named command run through CodeRush.Command,
 * such as "SmartTagExecute" or the "Target Picker ..." family. Other handlers cancel the active
 * refactoring on undo, redo and shutdown, reload options when they change, count executed
 * refactorings against criteria, and let a letter key accept the current target in a TargetPicker.
 * A colour group for the smart tag menu is registered with light defaults, and each colour scheme
 * gets its own defaults.
 */
namespace Refactor_Engine {
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Drawing;
  using System.Diagnostics;
  using DevExpress.CodeRush.Common;
  using DevExpress.CodeRush.Core;
  using DevExpress.CodeRush.Extensions;
  using DevExpress.CodeRush.Menus;
  using DevExpress.CodeRush.PlugInCore;
  using DevExpress.CodeRush.StructuralParser;
  using DevExpress.CodeRush.UserControls;
  using DevExpress.Refactor.Core;
  using Debugger = EnvDTE.Debugger;
  using DevExpress.Refactor.Diagnostics;
  using DevExpress.CodeRush.Win32;
  using KeyPressedEventArgs = DevExpress.CodeRush.Core.KeyPressedEventArgs;

  /// <summary>
  /// Implements IRefactoringEngine explicitly, through HideSmartTag and IsSmartTagActive, by
  /// passing each call to CodeRush.SmartTags. Many of the editor, document and debugger handlers
  /// wired below have empty bodies.
  /// </summary>
  public class RefactoringEnginePlugIn : StandardPlugIn, IRefactoringEngine {
    #region VS Generated
    /// <summary>
    /// Owns the actions, the context provider and the smart tag provider built with it in
    /// InitializeComponent; the two TutorialContentProvider instances are created without it.
    /// </summary>
    private System.ComponentModel.IContainer components;
    DevExpress.CodeRush.Core.Action actRefactorFocusNext;
    DevExpress.CodeRush.Core.Action actRefactorFocusPrevious;
    DevExpress.CodeRush.Core.Action actRefactorAccept;
    DevExpress.CodeRush.Core.Action actRefactorTargetCheck;
    DevExpress.CodeRush.Core.Action actRefactorTargetMoveDown;
    DevExpress.CodeRush.Core.Action actRefactorTargetMoveLeft;
    DevExpress.CodeRush.Core.Action actRefactorTargetMoveUp;
    DevExpress.CodeRush.Core.Action actRefactorTargetMoveRight;
    DevExpress.CodeRush.Core.Action actRefactorCancel;
    DevExpress.CodeRush.Extensions.ContextProvider ctxInCodeEditBox;
    DevExpress.CodeRush.Core.Action actRefactorTargetAcceptAll;
    DevExpress.CodeRush.Extensions.TutorialContentProvider docRefactorings;
    DevExpress.CodeRush.Extensions.TutorialContentProvider docRefactoring;
    DevExpress.CodeRush.Core.SmartTagProvider stpRefactorings;
    DevExpress.CodeRush.Core.Action actRefactor;
    DevExpress.CodeRush.Core.Action actRefactorShowPopup;

    private void ehSmartTagAccepted(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Serves the "RefactoringsList" content and builds a fresh RefactoringDoc for every request.
    /// </summary>
    private void docRefactorings_GetContent(object aSender, TutorialContentEventArgs ea)
    {
      RefactoringDoc doc=new RefactoringDoc();
      ea.Result=doc.GenerateRefactoringsList();
    }
    private void docRefactoring_GetContent(object aSender, TutorialContentEventArgs ea)
    {
      // The "command" parameter selects which refactoring's page is generated; the cast throws if
      // the parameter holds a value that is not a string.
      string command=(string)ea.Params["command"];
      RefactoringDoc doc=new RefactoringDoc();
      ea.Result=doc.GenerateRefactoringDoc(command);
    }
    private void stpRefactorings_LanguageSupported(LanguageSupportedEventArgs ea)
    {
      // Handled is set only for a supported active language and stays false otherwise, so this
      // provider does not claim other languages.
      if(RefactorLanguageFilter.IsActiveLanguageSupported()) {
        ea.Handled=true;
      }
    }
    private bool stpRefactorings_CheckSmartTagAvailability(object sender, EventArgs ea)
    {
      return CodeRush.Refactoring.CanShowSmartTag;
    }
    private bool stpRefactorings_CheckSmartTagAvailabilityAsync(object sender, AsyncAvailabilityEventArgs ea)
    {
      return CodeRush.Refactoring.CanShowSmartTagAsync(ea);
    }
    private void stpRefactorings_GetSmartTagItemColors(object sender, GetSmartTagItemColorsEventArgs ea)
    {
      ea.PopupMenuColors=RefactorPopupMenuColors.Instance;
    }
    private void stpRefactorings_GetSmartTagItems(object sender, GetSmartTagItemsEventArgs ea)
    {
      // When no refactorings are available the array may be null, and then no items are added.
      RefactoringProviderBase[] refactorings=CodeRush.Refactoring.AvailableRefactorings;
      if(refactorings==null)
        return;
      foreach(RefactoringProviderBase refactoring in refactorings) {
        if(refactoring is ContentProvider) {
          // Only ContentProvider instances get here; the cast throws for one that does not also
          // implement ISmartTagItem, and setting Provider ties each item to this smart tag.
          ISmartTagItem item=(ISmartTagItem)refactoring;
          item.Provider=stpRefactorings;
          ea.Add(item);
        }
      }
    }
    private void stpRefactorings_ItemExecute(object sender, EventArgs e)
    {
    }
    private void stpRefactorings_GetSmartTagContentProviders(object sender, GetSmartTagContentProvidersEventArgs ea)
    {
      // Reads every registered provider, not only those available at the caret, so this list can
      // be longer than the one built in GetSmartTagItems.
      RefactoringProviderBase[] allRefactorings = CodeRush.Refactoring.Providers;
      if(allRefactorings==null || allRefactorings.Length == 0)
        return;
      for(int i = 0; i < allRefactorings.Length; i++) {
        ContentProvider contentProvider = allRefactorings[i] as ContentProvider;
        if(contentProvider!=null)
          ea.Add(contentProvider);
      }
    }

    /// <summary>
    /// Sorts content providers into three bands: "Refactoring" first, "CodeMod" last and every
    /// other category in between. For example, Refactoring against CodeMod gives -1 at the first
    /// category test, and "Other" against CodeMod gives -1 through the fourth test.
    /// </summary>
    internal class ContentProvidersSorter:IComparer {
      public int Compare(object x, object y) {
        ContentProvider provider1=x as ContentProvider;
        ContentProvider provider2=y as ContentProvider;
        // A null or non-ContentProvider argument compares equal to anything, so such entries keep
        // no defined place.
        if(provider1==null && provider2==null)
          return 0;
        if(provider1==null)
          return 0;
        if(provider2==null)
          return 0;
        if(provider1==provider2)
          return 0;
        // Equal categories return 0 before any name test, so two "Refactoring" providers are not
        // ordered against each other.
        if(provider1.Category==provider2.Category)
          return 0;
        // Both argument orders are checked, so Compare(a,b) and Compare(b,a) are opposites.
        if(provider1.Category=="Refactoring" && provider2.Category!="Refactoring")
          return -1;
        if(provider2.Category=="Refactoring" && provider1.Category!="Refactoring")
          return 1;
        if(provider1.Category=="CodeMod" && provider2.Category!="CodeMod")
          return 1;
        if(provider2.Category=="CodeMod" && provider1.Category!="CodeMod")
          return -1;
        return 0;
      }
    }
    #endregion

    public RefactoringEnginePlugIn()
    {
      InitializeComponent();
    }

    #region InitializePlugIn
    /// <summary>
    /// Runs base setup, then registers the engine, subscribes to events and loads the general,
    /// target-picker and reorder-selector options. The colour group is built next, and the smart
    /// tag provider is handed to CodeRush.Refactoring as the last step.
    /// </summary>
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();

      CodeRush.Interfaces.RegisterRefactoringEngine(this);
      // The pre-filter subscription is what lets ehPreFilterKeyPressedEvent take a letter key
      // before the normal key handling.
      EventNexus.PreFilterKeyPressedEvent += new KeyPressedEventHandler(ehPreFilterKeyPressedEvent);

      EventNexus.DebuggerEnterRunMode += new DebuggerEnterRunModeHandler(EventNexus_DebuggerEnterRunMode);
      EventNexus.DebuggerEnterDesignMode += new DebuggerEnterDesignModeHandler(EventNexus_DebuggerEnterDesignMode);
      EventNexus.ContentProviderExecuted += new RefactoringActivationEventHandler(EventNexus_ContentProviderExecuted);
      LoadOptions();
      OptSelectors.LoadTargetPickerOptions();
      OptSelectors.LoadReorderSelectorOptions();
      BuildColorSettingGroup();
      CodeRush.Refactoring.RefactoringSmartTagProvider=stpRefactorings;
    }
    #endregion

    #region FinalizePlugIn
    /// <summary>
    /// Removes the same four handlers added in InitializePlugIn; new delegate instances still match
    /// because delegate equality compares target and method.
    /// </summary>
    public override void FinalizePlugIn()
    {
      base.FinalizePlugIn();

      EventNexus.PreFilterKeyPressedEvent -= new KeyPressedEventHandler(ehPreFilterKeyPressedEvent);
      EventNexus.DebuggerEnterRunMode -= new DebuggerEnterRunModeHandler(EventNexus_DebuggerEnterRunMode);
      EventNexus.DebuggerEnterDesignMode -= new DebuggerEnterDesignModeHandler(EventNexus_DebuggerEnterDesignMode);
      EventNexus.ContentProviderExecuted -= new RefactoringActivationEventHandler(EventNexus_ContentProviderExecuted);

      CodeRush.Interfaces.UnregisterRefactoringEngine();
    }
    #endregion

    /// <summary>
    /// Creates every component, calls BeginInit on each, sets properties and wires handlers, then
    /// calls EndInit in the same order. Move Up and Move Down each get an optional integer
    /// "StepSize" parameter with default 1, and Refactor gets two optional string parameters,
    /// "Refactoring" and "Submenu Item", both defaulting to empty.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      DevExpress.CodeRush.Core.Parameter parameter1=new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.IntegerParameterType());
      DevExpress.CodeRush.Core.Parameter parameter2=new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.IntegerParameterType());
      DevExpress.CodeRush.Core.Parameter parameter3=new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter parameter4=new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      this.actRefactorAccept=new DevExpress.CodeRush.Core.Action(this.components);
      this.actRefactorTargetMoveDown=new DevExpress.CodeRush.Core.Action(this.components);
      this.actRefactorTargetMoveLeft=new DevExpress.CodeRush.Core.Action(this.components);
      this.actRefactorCancel=new DevExpress.CodeRush.Core.Action(this.components);
      this.actRefactorFocusNext=new DevExpress.CodeRush.Core.Action(this.components);
      this.actRefactorFocusPrevious=new DevExpress.CodeRush.Core.Action(this.components);
      this.actRefactorTargetMoveUp=new DevExpress.CodeRush.Core.Action(this.components);
      this.actRefactorTargetMoveRight=new DevExpress.CodeRush.Core.Action(this.components);
      this.actRefactorTargetCheck=new DevExpress.CodeRush.Core.Action(this.components);
      this.ctxInCodeEditBox=new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
      this.actRefactorTargetAcceptAll=new DevExpress.CodeRush.Core.Action(this.components);
      this.docRefactorings=new DevExpress.CodeRush.Extensions.TutorialContentProvider();
      this.docRefactoring=new DevExpress.CodeRush.Extensions.TutorialContentProvider();
      this.stpRefactorings=new DevExpress.CodeRush.Core.SmartTagProvider(this.components);
      this.actRefactor=new DevExpress.CodeRush.Core.Action(this.components);
      this.actRefactorShowPopup=new DevExpress.CodeRush.Core.Action(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorAccept)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveDown)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveLeft)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorCancel)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorFocusNext)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorFocusPrevious)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveUp)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveRight)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetCheck)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxInCodeEditBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetAcceptAll)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.docRefactorings)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.docRefactoring)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.stpRefactorings)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorShowPopup)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // actRefactorAccept
      // 
      this.actRefactorAccept.ActionName="Refactor Accept";
      this.actRefactorAccept.ButtonText="Refactor Accept";
      this.actRefactorAccept.CommonMenu=DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actRefactorAccept.Description="Accepts refactoring";
      this.actRefactorAccept.GroupName="Target Picker Actions";
      this.actRefactorAccept.ImageBackColor=System.Drawing.Color.Empty;
      this.actRefactorAccept.ToolbarItem.ButtonIsPressed=false;
      this.actRefactorAccept.ToolbarItem.Image=null;
      this.actRefactorAccept.UseFeatureUI=false;
      this.actRefactorAccept.Execute+=new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorAccept_Execute);
      // 
      // actRefactorTargetMoveDown
      // 
      this.actRefactorTargetMoveDown.ActionName="Refactor Target Move Down";
      this.actRefactorTargetMoveDown.ButtonText="Refactor Target Move Down";
      this.actRefactorTargetMoveDown.CommonMenu=DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actRefactorTargetMoveDown.Description="Moves refactor target down";
      this.actRefactorTargetMoveDown.GroupName="Target Picker Actions";
      this.actRefactorTargetMoveDown.ImageBackColor=System.Drawing.Color.Empty;
      parameter1.DefaultValue=1;
      parameter1.Description="The distance to move the target picker.";
      parameter1.Name="StepSize";
      parameter1.Optional=true;
      this.actRefactorTargetMoveDown.Parameters.Add(parameter1);
      this.actRefactorTargetMoveDown.ToolbarItem.ButtonIsPressed=false;
      this.actRefactorTargetMoveDown.ToolbarItem.Image=null;
      this.actRefactorTargetMoveDown.UseFeatureUI=false;
      this.actRefactorTargetMoveDown.Execute+=new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveDown_Execute);
      // 
      // actRefactorTargetMoveLeft
      // 
      this.actRefactorTargetMoveLeft.ActionName="Refactor Target Move Left";
      this.actRefactorTargetMoveLeft.ButtonText="Refactor Target Move Left";
      this.actRefactorTargetMoveLeft.CommonMenu=DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actRefactorTargetMoveLeft.Description="Moves refactor target left";
      this.actRefactorTargetMoveLeft.GroupName="Target Picker Actions";
      this.actRefactorTargetMoveLeft.ImageBackColor=System.Drawing.Color.Empty;
      this.actRefactorTargetMoveLeft.ToolbarItem.ButtonIsPressed=false;
      this.actRefactorTargetMoveLeft.ToolbarItem.Image=null;
      this.actRefactorTargetMoveLeft.UseFeatureUI=false;
      this.actRefactorTargetMoveLeft.Execute+=new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveLeft_Execute);
      // 
      // actRefactorCancel
      // 
      this.actRefactorCancel.ActionName="Refactor Cancel";
      this.actRefactorCancel.ButtonText="Refactor Cancel";
      this.actRefactorCancel.CommonMenu=DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actRefactorCancel.Description="Cancels the Refactor target.";
      this.actRefactorCancel.GroupName="Target Picker Actions";
      this.actRefactorCancel.ImageBackColor=System.Drawing.Color.Empty;
      this.actRefactorCancel.ToolbarItem.ButtonIsPressed=false;
      this.actRefactorCancel.ToolbarItem.Image=null;
      this.actRefactorCancel.UseFeatureUI=false;
      this.actRefactorCancel.Execute+=new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorCancel_Execute);
      // 
      // actRefactorFocusNext
      // 
      this.actRefactorFocusNext.ActionName="Refactor Focus Next";
      this.actRefactorFocusNext.ButtonText="Refactor Focus Next";
      this.actRefactorFocusNext.CommonMenu=DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actRefactorFocusNext.Description="Focuses next element";
      this.actRefactorFocusNext.GroupName="Target Picker Actions";
      this.actRefactorFocusNext.ImageBackColor=System.Drawing.Color.Empty;
      this.actRefactorFocusNext.ToolbarItem.ButtonIsPressed=false;
      this.actRefactorFocusNext.ToolbarItem.Image=null;
      this.actRefactorFocusNext.UseFeatureUI=false;
      this.actRefactorFocusNext.Execute+=new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorFocusNext_Execute);
      // 
      // actRefactorFocusPrevious
      // 
      this.actRefactorFocusPrevious.ActionName="Refactor Focus Previous";
      this.actRefactorFocusPrevious.ButtonText="Refactor Focus Previous";
      this.actRefactorFocusPrevious.CommonMenu=DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actRefactorFocusPrevious.Description="Focuses previous element";
      this.actRefactorFocusPrevious.GroupName="Target Picker Actions";
      this.actRefactorFocusPrevious.ImageBackColor=System.Drawing.Color.Empty;
      this.actRefactorFocusPrevious.ToolbarItem.ButtonIsPressed=false;
      this.actRefactorFocusPrevious.ToolbarItem.Image=null;
      this.actRefactorFocusPrevious.UseFeatureUI=false;
      this.actRefactorFocusPrevious.Execute+=new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorFocusPrevious_Execute);
      // 
      // actRefactorTargetMoveUp
      // 
      this.actRefactorTargetMoveUp.ActionName="Refactor Target Move Up";
      this.actRefactorTargetMoveUp.ButtonText="Refactor Target Move Up";
      this.actRefactorTargetMoveUp.CommonMenu=DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actRefactorTargetMoveUp.Description="Moves refactor target up";
      this.actRefactorTargetMoveUp.GroupName="Target Picker Actions";
      this.actRefactorTargetMoveUp.ImageBackColor=System.Drawing.Color.Empty;
      parameter2.DefaultValue=1;
      parameter2.Description="The distance to move the target picker.";
      parameter2.Name="StepSize";
      parameter2.Optional=true;
      this.actRefactorTargetMoveUp.Parameters.Add(parameter2);
      this.actRefactorTargetMoveUp.ToolbarItem.ButtonIsPressed=false;
      this.actRefactorTargetMoveUp.ToolbarItem.Image=null;
      this.actRefactorTargetMoveUp.UseFeatureUI=false;
      this.actRefactorTargetMoveUp.Execute+=new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveUp_Execute);
      // 
      // actRefactorTargetMoveRight
      // 
      this.actRefactorTargetMoveRight.ActionName="Refactor Target Move Right";
      this.actRefactorTargetMoveRight.ButtonText="Refactor Target Move Right";
      this.actRefactorTargetMoveRight.CommonMenu=DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actRefactorTargetMoveRight.Description="Moves refator target right";
      this.actRefactorTargetMoveRight.GroupName="Target Picker Actions";
      this.actRefactorTargetMoveRight.ImageBackColor=System.Drawing.Color.Empty;
      this.actRefactorTargetMoveRight.ToolbarItem.ButtonIsPressed=false;
      this.actRefactorTargetMoveRight.ToolbarItem.Image=null;
      this.actRefactorTargetMoveRight.UseFeatureUI=false;
      this.actRefactorTargetMoveRight.Execute+=new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveRight_Execute);
      // 
      // actRefactorTargetCheck
      // 
      this.actRefactorTargetCheck.ActionName="Refactor Target Check";
      this.actRefactorTargetCheck.ButtonText="Refactor Target Check";
      this.actRefactorTargetCheck.CommonMenu=DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actRefactorTargetCheck.Description="Checkes the Refactor Target";
      this.actRefactorTargetCheck.GroupName="Target Picker Actions";
      this.actRefactorTargetCheck.ImageBackColor=System.Drawing.Color.Empty;
      this.actRefactorTargetCheck.ToolbarItem.ButtonIsPressed=false;
      this.actRefactorTargetCheck.ToolbarItem.Image=null;
      this.actRefactorTargetCheck.UseFeatureUI=false;
      this.actRefactorTargetCheck.Execute+=new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetCheck_Execute);
      // 
      // ctxInCodeEditBox
      // 
      this.ctxInCodeEditBox.Description="Satisfied a SourceEditBox is active.";
      this.ctxInCodeEditBox.ProviderName="System\\In Code EditBox";
      this.ctxInCodeEditBox.Register=true;
      this.ctxInCodeEditBox.ContextSatisfied+=new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxSourceEditBoxIsActive_ContextSatisfied);
      // 
      // actRefactorTargetAcceptAll
      // 
      this.actRefactorTargetAcceptAll.ActionName="Refactor Target Accept All";
      this.actRefactorTargetAcceptAll.ButtonText="Refactor Target Accept All";
      this.actRefactorTargetAcceptAll.CommonMenu=DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actRefactorTargetAcceptAll.Description="Replaces all remaining targets with recommended changes.";
      this.actRefactorTargetAcceptAll.GroupName="Target Picker Actions";
      this.actRefactorTargetAcceptAll.ImageBackColor=System.Drawing.Color.Empty;
      this.actRefactorTargetAcceptAll.ToolbarItem.ButtonIsPressed=false;
      this.actRefactorTargetAcceptAll.ToolbarItem.Image=null;
      this.actRefactorTargetAcceptAll.UseFeatureUI=false;
      this.actRefactorTargetAcceptAll.Execute+=new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetAcceptAll_Execute);
      // 
      // docRefactorings
      // 
      this.docRefactorings.ContentName="RefactoringsList";
      this.docRefactorings.Description="";
      this.docRefactorings.Register=true;
      this.docRefactorings.GetContent+=new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.docRefactorings_GetContent);
      // 
      // docRefactoring
      // 
      this.docRefactoring.ContentName="RefactoringDoc";
      this.docRefactoring.Description="";
      this.docRefactoring.Register=true;
      this.docRefactoring.GetContent+=new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.docRefactoring_GetContent);
      // 
      // stpRefactorings
      // 
      this.stpRefactorings.Description="Refactor!";
      this.stpRefactorings.Image=null;
      this.stpRefactorings.ImageBackColor=System.Drawing.Color.Empty;
      this.stpRefactorings.ImageIndex=152;
      this.stpRefactorings.MenuOrder=0;
      this.stpRefactorings.ProviderName="Refactor!";
      this.stpRefactorings.Register=true;
      this.stpRefactorings.ShowInContextMenu=true;
      this.stpRefactorings.ShowInPopupMenu=true;
      this.stpRefactorings.LanguageSupported+=new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.stpRefactorings_LanguageSupported);
      this.stpRefactorings.GetSmartTagItems+=new DevExpress.CodeRush.Core.GetSmartTagItemsEventHandler(this.stpRefactorings_GetSmartTagItems);
      this.stpRefactorings.GetSmartTagItemColors+=new DevExpress.CodeRush.Core.GetSmartTagItemColorsEventHandler(this.stpRefactorings_GetSmartTagItemColors);
      this.stpRefactorings.GetSmartTagContentProviders+=new DevExpress.CodeRush.Core.GetSmartTagContentProvidersEventHanldler(this.stpRefactorings_GetSmartTagContentProviders);
      this.stpRefactorings.CheckSmartTagAvailability+=new DevExpress.CodeRush.Core.CheckSmartTagAvailabilityEventHandler(this.stpRefactorings_CheckSmartTagAvailability);
      this.stpRefactorings.CheckSmartTagAvailabilityAsync+=new DevExpress.CodeRush.Core.CheckSmartTagAvailabilityAsyncEventHandler(this.stpRefactorings_CheckSmartTagAvailabilityAsync);
      this.stpRefactorings.ItemExecute+=new EventHandler(this.stpRefactorings_ItemExecute);
      // 
      // actRefactor
      // 
      this.actRefactor.ActionName="Refactor";
      this.actRefactor.ButtonText="Refactor";
      this.actRefactor.CommonMenu=DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actRefactor.Description="Executes refactorings";
      this.actRefactor.GroupName="Smart Tag Execute";
      this.actRefactor.ImageBackColor=System.Drawing.Color.Empty;
      parameter3.DefaultValue="";
      parameter3.Description="The refactoring name to apply.";
      parameter3.Name="Refactoring";
      parameter3.Optional=true;
      parameter4.DefaultValue="";
      parameter4.Description="The refactoring SubMenu to apply.";
      parameter4.Name="Submenu Item";
      parameter4.Optional=true;
      this.actRefactor.Parameters.Add(parameter3);
      this.actRefactor.Parameters.Add(parameter4);
      this.actRefactor.RegisterInVS=true;
      this.actRefactor.ToolbarItem.ButtonIsPressed=false;
      this.actRefactor.ToolbarItem.Image=null;
      this.actRefactor.UseFeatureUI=false;
      this.actRefactor.Execute+=new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactor_Execute);
      // 
      // actRefactorShowPopup
      // 
      this.actRefactorShowPopup.ActionName="RefactorShowPopup";
      this.actRefactorShowPopup.ButtonText="Show Available Refactorings";
      this.actRefactorShowPopup.CommonMenu=DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actRefactorShowPopup.Description="Displays a context-sensitive menu of available refactorings.";
      this.actRefactorShowPopup.ImageBackColor=System.Drawing.Color.Empty;
      this.actRefactorShowPopup.ToolbarItem.ButtonIsPressed=false;
      this.actRefactorShowPopup.ToolbarItem.Image=null;
      this.actRefactorShowPopup.UseFeatureUI=false;
      this.actRefactorShowPopup.Execute+=new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorShowPopup_Execute);
      // 
      // RefactoringEnginePlugIn
      // 
      this.DocumentClosing+=new DevExpress.CodeRush.Core.DocumentEventHandler(this.RefactoringEnginePlugIn_DocumentClosing);
      this.DocumentActivated+=new DevExpress.CodeRush.Core.DocumentEventHandler(this.RefactoringEnginePlugIn_DocumentActivated);
      this.DocumentLanguageChanged+=new DevExpress.CodeRush.Core.DocumentLanguageChangedHandler(this.RefactoringEnginePlugIn_DocumentLanguageChanged);
      this.BeginShutdown+=new DevExpress.CodeRush.Core.DefaultHandler(this.RefactoringEnginePlugIn_BeginShutdown);
      this.OptionsChanged+=new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.RefactoringEnginePlugIn_OptionsChanged);
      this.EditorMouseDown+=new DevExpress.CodeRush.Core.EditorMouseEventHandler(this.RefactoringEnginePlugIn_EditorMouseDown);
      this.EditorMouseUp+=new DevExpress.CodeRush.Core.EditorMouseEventHandler(this.RefactoringEnginePlugIn_EditorMouseUp);
      this.EditorIdle+=new DevExpress.CodeRush.Core.EditorIdleEventHandler(this.RefactoringEnginePlugIn_EditorIdle);
      this.TipWindowActivated+=new DevExpress.CodeRush.Core.DefaultHandler(this.RefactoringEnginePlugIn_TipWindowActivated);
      this.TextChanged+=new DevExpress.CodeRush.Core.TextChangedEventHandler(this.RefactoringEnginePlugIn_TextChanged);
      this.TextViewDeactivated+=new DevExpress.CodeRush.Core.TextViewHandler(this.RefactoringEnginePlugIn_TextViewDeactivated);
      this.CaretMoved+=new DevExpress.CodeRush.Core.CaretMovedEventHandler(this.RefactoringEnginePlugIn_CaretMoved);
      this.SelectionChanged+=new DevExpress.CodeRush.Core.SelectionChangedEventHandler(this.RefactoringEnginePlugIn_SelectionChanged);
      this.KeyPressed+=new DevExpress.CodeRush.Core.KeyPressedEventHandler(this.RefactoringEnginePlugIn_KeyPressed);
      this.VisualStudioActivated+=new DevExpress.CodeRush.Core.DefaultHandler(this.RefactoringEnginePlugIn_VisualStudioActivated);
      this.UndoExecuting+=new DevExpress.CodeRush.Core.UndoExecutingEventHandler(this.RefactoringEnginePlugIn_UndoExecuting);
      this.RedoExecuting+=new DevExpress.CodeRush.Core.RedoExecutingEventHandler(this.RefactoringEnginePlugIn_RedoExecuting);
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorAccept)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveDown)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveLeft)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorCancel)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorFocusNext)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorFocusPrevious)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveUp)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveRight)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetCheck)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxInCodeEditBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetAcceptAll)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.docRefactorings)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.docRefactoring)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.stpRefactorings)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactor)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actRefactorShowPopup)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }

    #region BuildColorSettingGroup
    /// <summary>
    /// Registers a colour group "ZenmeRix Smart Tag Menu.Refactor" seeded with the light colour set.
    /// The setting names must match those used in CollectDefaults, or the scheme-specific defaults
    /// will not apply.
    /// </summary>
    void BuildColorSettingGroup()
    {
      ColorSettingGroup colorSettings=new ColorSettingGroup(string.Format("{0}.{1}", "ZenmeRix Smart Tag Menu", "Refactor"));
      SmartTagPopupMenuColors.ColorSet defaultColors=RefactorPopupMenuColors.GetLightColorSet();
      SmartTagPopupMenuColors.AddSetting(colorSettings, "Background", defaultColors._MenuBackgroundColor);
      SmartTagPopupMenuColors.AddSetting(colorSettings, "Text", defaultColors._MenuTextColor);
      SmartTagPopupMenuColors.AddSetting(colorSettings, "Selected Text", defaultColors._MenuSelectedTextColor);
      SmartTagPopupMenuColors.AddSetting(colorSettings, "Selected Border", defaultColors._MenuSelectedBorderColor);
      SmartTagPopupMenuColors.AddSetting(colorSettings, "Selected Background", defaultColors._MenuSelectedBackgroundColor);

      SmartTagPopupMenuColors.AddSetting(colorSettings, "Border Left Outer", defaultColors._MenuBorderLeftOuterColor);
      SmartTagPopupMenuColors.AddSetting(colorSettings, "Border Left Inner", defaultColors._MenuBorderLeftInnerColor);
      SmartTagPopupMenuColors.AddSetting(colorSettings, "Border Right Outer", defaultColors._MenuBorderRightOuterColor);
      SmartTagPopupMenuColors.AddSetting(colorSettings, "Border Right Inner", defaultColors._MenuBorderRightInnerColor);
      SmartTagPopupMenuColors.AddSetting(colorSettings, "Border Top", defaultColors._MenuBorderTopColor);
      SmartTagPopupMenuColors.AddSetting(colorSettings, "Border Bottom", defaultColors._MenuBorderBottomColor);

      SmartTagPopupMenuColors.AddSetting(colorSettings, "Title Text", defaultColors._TitleTextColor);
      SmartTagPopupMenuColors.AddSetting(colorSettings, "Title Active Text", defaultColors._TitleActiveTextColor);
      SmartTagPopupMenuColors.AddSetting(colorSettings, "Title Background", defaultColors._TitleBackgroundColor);
      SmartTagPopupMenuColors.AddSetting(colorSettings, "Title Active Background", defaultColors._TitleActiveBackgroundColor);      
      // The light set added above is only the initial value; CollectDefaults supplies the defaults
      // that match each colour scheme.
      colorSettings.RegisterExtension();
      colorSettings.CollectDefaults+=new EventHandler<CollectDefaultColorSettingsEventArgs>(CollectDefaults);
    }

    /// <summary>
    /// Sets the same fifteen colour names that BuildColorSettingGroup adds. A dark scheme gets the
    /// dark set and every other scheme gets the light set; null arguments are ignored.
    /// </summary>
    void CollectDefaults(object sender, CollectDefaultColorSettingsEventArgs ea)
    {
      if(ea == null)
        return;
      SmartTagPopupMenuColors.ColorSet defaultColors = ColorSchemeNames.IsDarkScheme(ea.SchemeName) ? RefactorPopupMenuColors.GetDarkColorSet():RefactorPopupMenuColors.GetLightColorSet();
      ea.SetDefaultColor("Background", defaultColors._MenuBackgroundColor);
      ea.SetDefaultColor("Text", defaultColors._MenuTextColor);
      ea.SetDefaultColor("Selected Text", defaultColors._MenuSelectedTextColor);
      ea.SetDefaultColor("Selected Border", defaultColors._MenuSelectedBorderColor);
      ea.SetDefaultColor("Selected Background", defaultColors._MenuSelectedBackgroundColor);

      ea.SetDefaultColor("Border Left Outer", defaultColors._MenuBorderLeftOuterColor);
      ea.SetDefaultColor("Border Left Inner", defaultColors._MenuBorderLeftInnerColor);
      ea.SetDefaultColor("Border Right Outer", defaultColors._MenuBorderRightOuterColor);
      ea.SetDefaultColor("Border Right Inner",defaultColors._MenuBorderRightInnerColor);
      ea.SetDefaultColor("Border Top", defaultColors._MenuBorderTopColor);
      ea.SetDefaultColor("Border Bottom", defaultColors._MenuBorderBottomColor);

      ea.SetDefaultColor("Title Text", defaultColors._TitleTextColor);
      ea.SetDefaultColor("Title Active Text", defaultColors._TitleActiveTextColor);
      ea.SetDefaultColor("Title Background", defaultColors._TitleBackgroundColor);
      ea.SetDefaultColor("Title Active Background", defaultColors._TitleActiveBackgroundColor);

    }
    #endregion

    #region Utility methods
    /// <summary>
    /// MapVirtualKey with map type 2 turns the virtual-key code into its unshifted character and
    /// returns 0 when the key has none. A letter key therefore yields a letter and passes, while
    /// keys such as arrows yield 0 and return false before char.IsLetter is reached.
    /// </summary>
    private bool IsAlphaChar(KeyPressedEventArgs e) {
      if(e==null)
        return false;
      char ch=(char)NativeMethods.MapVirtualKey((uint)e.KeyCode, 2);
      if(ch==0)
        return false;
      return char.IsLetter(ch);
    }
    private void ExecuteRefactoring(ContentProvider provider) {
      ExecuteRefactoring(provider, false);
    }
    /// <summary>
    /// A null provider does nothing. An exception from Execute is logged and not rethrown, so the
    /// caller carries on; showActionHint does not change the path.
    /// </summary>
    private void ExecuteRefactoring(ContentProvider provider, bool showActionHint) {
      if(provider!=null) {
        try {
          provider.Execute();
        }
        catch(Exception e) {
          Log.SendException(e);
        }
      }
    }
    /// <summary>
    /// Cancels whatever refactoring CodeRush reports as active and does nothing when none is
    /// active.
    /// </summary>
    private void StopRefactoringIfActive() {
      RefactoringProviderBase refactoring=CodeRush.Refactoring.Active;
      if(refactoring!=null) {
        refactoring.Cancel();
      }
    }
    /// <summary>
    /// Reloads the early-experience options from storage; it runs once at start-up and again on
    /// every OptionsChanged event.
    /// </summary>
    private void LoadOptions() {
      EarlyExperienceOptions.Load(OptEarlyExperience.Storage);
    }
    #endregion

    #region Actions
    /// <summary>
    /// Builds the "SmartTagExecute" argument as "name,submenu" only when both parts are non-empty.
    /// For example, "X" with no submenu sends "X", and an empty name with submenu "Y" sends the
    /// empty name, so the submenu is dropped.
    /// </summary>
    private void actRefactor_Execute(ExecuteEventArgs ea)
    {
      string name = ea.Action.Parameters.GetString("Refactoring");
      string submenuItem = ea.Action.Parameters.GetString("Submenu Item");
      string args = name;
      if (!string.IsNullOrEmpty(submenuItem) && !string.IsNullOrEmpty(args))
      {
        args = args + "," + submenuItem;
      }
      CodeRush.Command.Execute("SmartTagExecute", args);
    }
    private void actRefactorTargetMoveLeft_Execute(ExecuteEventArgs ea)
    {
      CodeRush.Command.Execute("Target Picker Move Left");
    }
    private void actRefactorTargetMoveRight_Execute(ExecuteEventArgs ea)
    {
      CodeRush.Command.Execute("Target Picker Move Right");
    }
    private void actRefactorTargetMoveUp_Execute(ExecuteEventArgs ea)
    {
      // StepSize is read as text and passed on unchanged; when omitted it falls back to the
      // default of 1 set in InitializeComponent.
      string stepSize = ea.Action.Parameters.GetString("StepSize");
      CodeRush.Command.Execute("Target Picker Move Up", stepSize);
    }
    private void actRefactorTargetMoveDown_Execute(ExecuteEventArgs ea)
    {
      string stepSize = ea.Action.Parameters.GetString("StepSize");
      CodeRush.Command.Execute("Target Picker Move Down", stepSize);
    }
    private void actRefactorFocusNext_Execute(ExecuteEventArgs ea)
    {
      CodeRush.Command.Execute("Target Picker Focus Next");
    }
    private void actRefactorFocusPrevious_Execute(ExecuteEventArgs ea)
    {
      CodeRush.Command.Execute("Target Picker Focus Previous");
    }
    private void actRefactorAccept_Execute(ExecuteEventArgs ea)
    {
      CodeRush.Command.Execute("Target Picker Accept");
    }
    private void actRefactorCancel_Execute(ExecuteEventArgs ea)
    {
      CodeRush.Command.Execute("Target Picker Cancel");
    }
    private void actRefactorTargetCheck_Execute(ExecuteEventArgs ea)
    {
      CodeRush.Command.Execute("Target Picker Check");
    }
    private void actRefactorTargetAcceptAll_Execute(ExecuteEventArgs ea)
    {
      CodeRush.Command.Execute("Target Picker Accept All");
    }
    #endregion
    #region Context Providers
    /// <summary>
    /// Reports the "System\In Code EditBox" context as not satisfied on every check.
    /// </summary>
    private void ctxSourceEditBoxIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      ea.Satisfied=false;
    }
    #endregion
    #region CaretMoved
    private void RefactoringEnginePlugIn_CaretMoved(CaretMovedEventArgs ea)
    {
    }
    #endregion

    private void RefactoringEnginePlugIn_DocumentClosing(DocumentEventArgs e)
    {
    }
    #region DocumentLanguageChanged
    private void RefactoringEnginePlugIn_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea)
    {
    }
    #endregion
    #region OptionsChanged
    private void RefactoringEnginePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
    {
      LoadOptions();
    }
    #endregion
    #region UndoExecuting
    /// <summary>
    /// Cancels any active refactoring when an undo starts; the redo and shutdown handlers below do
    /// the same through StopRefactoringIfActive.
    /// </summary>
    private void RefactoringEnginePlugIn_UndoExecuting(UndoExecutingEventArgs e)
    {
      StopRefactoringIfActive();
    }
    #endregion
    #region RedoExecuting
    private void RefactoringEnginePlugIn_RedoExecuting(RedoExecutingEventArgs e)
    {
      StopRefactoringIfActive();
    }
    #endregion
    #region TipWindowActivated
    private void RefactoringEnginePlugIn_TipWindowActivated()
    {
    }
    #endregion
    #region BeginShutdown
    private void RefactoringEnginePlugIn_BeginShutdown()
    {
      StopRefactoringIfActive();
    }
    #endregion
    #region TextViewDeactivated
    private void RefactoringEnginePlugIn_TextViewDeactivated(TextViewEventArgs ea)
    {
    }
    #endregion
    #region EditorIdle
    private void RefactoringEnginePlugIn_EditorIdle(EditorIdleEventArgs ea)
    {
    }
    #endregion
    #region RefactoringEnginePlugIn_TextChanged
    private void RefactoringEnginePlugIn_TextChanged(TextChangedEventArgs ea)
    {
    }
    #endregion
    #region EditorMouseDown
    private void RefactoringEnginePlugIn_EditorMouseDown(EditorMouseEventArgs ea)
    {
    }
    #endregion

    private void RefactoringEnginePlugIn_EditorMouseUp(EditorMouseEventArgs ea)
    {
    }
    #region SelectionChanged
    private void RefactoringEnginePlugIn_SelectionChanged(SelectionChangedEventArgs ea)
    {
    }
    #endregion

    #region HideSmartTag
    /// <summary>
    /// An explicit interface member, so it is reachable only through an IRefactoringEngine
    /// reference, such as the one registered in InitializePlugIn.
    /// </summary>
    void IRefactoringEngine.HideSmartTag()
    {
      CodeRush.SmartTags.HideSmartTag();
    }
    #endregion
    #region IsSmartTagActive
    bool IRefactoringEngine.IsSmartTagActive
    {
      get
      {
        return CodeRush.SmartTags.IsSmartTagVisible;
      }
    }
    #endregion

    private void actRefactorShowPopup_Execute(ExecuteEventArgs ea)
    {
      CodeRush.Command.Execute("SmartTagShowPopup");
    }

    /// <summary>
    /// Only RefactoringProvider instances are counted; other content providers return at once.
    /// </summary>
    private void EventNexus_ContentProviderExecuted(RefactoringActivationEventArgs ea)
    {
      RefactoringProvider refactoring=ea.Refactoring as RefactoringProvider;
      if(refactoring==null)
        return;
      // The sphere is expanded into parameter names, and "Refactoring" is incremented once per
      // name, so a sphere with two names gives two increments. A null array gives none.
      string[] allExecutingSpheres=CodeRush.Criteria.GetParametersFromApplicationSphere(refactoring.ApplicationSphere);
      if(allExecutingSpheres!=null) {
        foreach(string executingSphere in allExecutingSpheres) {
          CodeRush.Criteria.IncrementCriteriaValue("Refactoring", executingSphere);
        }
      }
    }

    /// <summary>
    /// Letter keys during target picking are handled in the pre-filter handler below, not here.
    /// </summary>
    private void RefactoringEnginePlugIn_KeyPressed(KeyPressedEventArgs ea)
    {
    }
    /// <summary>
    /// Runs before ZenmeRix sees the key. While a TargetPicker that accepts on letters is active, a
    /// letter key accepts the current target. That key is then kept from ZenmeRix by clearing
    /// SendToZenmeRix, so it does not reach ZenmeRix's own key handling.
    /// </summary>
    private void ehPreFilterKeyPressedEvent(KeyPressedEventArgs ea) {
      if(ea==null)
        return;
      // Picker activity is checked before ActivePicker is read, and pickers of any kind other than
      // TargetPicker let the key through untouched.
      if(!CodeRush.Refactoring.PickerIsActive)
        return;
      PickerBase picker=CodeRush.Refactoring.ActivePicker;
      if(!(picker is TargetPicker))
        return;
      TargetPicker targetPicker=(TargetPicker)picker;
      if(!targetPicker.AcceptOnAlphaChar)
        return;
      // Non-letter keys, and letters in a picker without AcceptOnAlphaChar, reach normal key
      // handling unchanged.
      if(!IsAlphaChar(ea))
        return;
      ea.SendToZenmeRix = false;
      targetPicker.Accept();
    }
    #region EventNexus_DebuggerEnterRunMode
    ///<summary>
    /// This event occurs when the Visual Studio debugger has started running the application or stepping over or into a line of code.</summary>
    private void EventNexus_DebuggerEnterRunMode(DebuggerEnterModeEventArgs ea) {
    }
    #endregion
    #region EventNexus_DebuggerEnterDesignMode
    ///<summary>
    /// This event occurs when the Visual Studio debugger has stopped running the application or stepping over or into a line of code after a break.</summary>
    private void EventNexus_DebuggerEnterDesignMode(DebuggerEnterModeEventArgs ea) {
    }
    #endregion

    private void RefactoringEnginePlugIn_DocumentActivated(DocumentEventArgs ea)
    {
    }

    private void RefactoringEnginePlugIn_VisualStudioActivated()
    {
    }
  }
}
