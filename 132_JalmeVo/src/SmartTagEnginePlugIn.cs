/*
 * Runs a background, idle-driven smart tag engine inside the editor plug-in host and wires up the
 * keyboard actions for the refactoring picker and the code menu. Editor idle, parse and selection
 * events decide when a check may start. A worker thread then walks every registered smart tag
 * provider and posts each available one back through SynchronizationManager.BeginInvoke. The first
 * such provider makes the engine draw the tag. Many shared flags (_CanCheckAvailability,
 * _IsAborted, _CheckingAvailability) coordinate the event handlers with that worker, and the
 * Refactor overloads decide whether to run a single provider directly or show a popup menu.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Win32;
using KeyUpEventArgs = DevExpress.CodeRush.Core.KeyUpEventArgs;
using KeyPressedEventArgs = DevExpress.CodeRush.Core.KeyPressedEventArgs;
using DevExpress.CodeRush.Win32.Interfaces;
using DevExpress.ZenmeRix.Threading;
using Action = DevExpress.CodeRush.Core.Action;
using EditorMouseEventArgs = DevExpress.CodeRush.Core.EditorMouseEventArgs;

namespace JalmeVo
{
	/// <summary>
	/// Provides actions for executing smart tags.
	/// </summary>
	/// <remarks>
	/// Inherits from <see cref="StandardPlugIn">StandardPlugIn</see>.
	/// </remarks>
	public class SmartTagEnginePlugIn : StandardPlugIn
	{
		#region Fields

		/// <summary>
		/// Wakes the worker thread: GetSmartTagProvidersAsync sets it, and the worker resets it as
		/// soon as it wakes, so several Set calls made during one pass start only one further pass.
		/// </summary>
		ManualResetEvent _Run = new ManualResetEvent(false);
		/// <summary>
		/// Container that owns every action, context provider and color group created in
		/// InitializeComponent; Dispose releases them through it.
		/// </summary>
		private IContainer components;

		/// <summary>
		/// Extra idle milliseconds added by GetAdditionalDelayTime when the caret is inside a
		/// namespace reference.
		/// </summary>
		private const int INT_DefaultNamespaceReferenceSmartTagDelay			= 2000;

		private SmartTagEngine		_Engine			= null;
		private VSHintManager		_HintManager	= null;		// Displays a second hint when a 
																// menu item is selected.
		private	bool				_RightMouseButton = false;	// Indicates whether the 
																// editor caused a context menu.
		private TextView			_ActiveView		= null;

		/// <summary>
		/// Guards only the lazy creation of _SmartTagProviders, not later Add or Clear calls on the
		/// list.
		/// </summary>
		private readonly object _LockObject = new object();

		/// <summary>
		/// Set and cleared by the debugger run/design mode handlers; ehEditorIdle and ehAfterParse
		/// read it to honor the while-debugging option.
		/// </summary>
		private bool				_Debugging				= false;
		/// <summary>
		/// Gate for starting a smart tag pass. Caret, selection, document, parse and build-done
		/// events set it; ShowSmartTagUI and a worker pass that was not aborted clear it. So after
		/// a tag is shown, nothing further is checked until the user acts again.
		/// </summary>
		private bool				_CanCheckAvailability	= false;

		private const string		STR_Provider				= "Provider";
		private const string		STR_SubmenuItem				= "Submenu Item";

		private bool _ShowPopupAlways = false;

		/// <summary>
		/// Set by actRefactor_Execute so that egKeyPressed skips closing the notification once, on
		/// the first key press after the action.
		/// </summary>
		private bool _RefactorActionExecuted = false;

		private ActionHint actHint;
		private Action actRefactor;
		private Action actRefactorAccept;
		private Action actRefactorTargetMoveDown;
		private Action actRefactorTargetMoveLeft;
		private Action actRefactorCancel;
		private Action actRefactorFocusNext;
		private Action actRefactorFocusPrevious;
		private Action actRefactorTargetMoveUp;
		private Action actRefactorTargetMoveRight;
		private Action actRefactorTargetCheck;
		private Action actRefactorTargetAcceptAll;
		private ContextProvider ctxRefactorInstalled;
		private Action actRefactorTargetMovePageUp;
		private Action actRefactorTargetMovePageDown;
		private Action actRefactorTargetMoveHome;
		private Action actRefactorTargetMoveEnd;
		private Action actRefactorShowPopup;
		private Action actCodeMenuUp;
		private Action actCodeMenuDown;
		private Action actCodeMenuRight;
		private Action actCodeMenuLeft;
		private Action actCodeMenuCancel;
		private Action actCodeMenuAccept;
		private Action actCodeMenuShowPopup;
		private Action actSmartTagExecuteLast;
		private ColorSettingGroupProvider clsgSmartTags;
		private ColorSetting clrsBorder;
		private ColorSetting clrsCircle;
		private ContextProvider ctxPickerIsActive;

		/// <summary>
		/// Created lazily by GetSmartTagProvidersAsync and then reused for every pass;
		/// FinalizePlugIn aborts it and sets it back to null.
		/// </summary>
		private Thread smartTagThread = null;
		/// <summary>
		/// Read by the worker between providers and by the async availability callback. Setting it
		/// to true stops the current pass early. The worker's finally block sets it back to false
		/// once the pass ends.
		/// </summary>
		private bool _IsAborted = false;

		/// <summary>
		/// Providers found available in the current pass, in the order the worker reported them;
		/// ShowSmartTag clears it before each pass.
		/// </summary>
		private List<SmartTagProviderBase> _SmartTagProviders = null;
		/// <summary>
		/// True while the worker is inside a pass; ShowSmartTag uses it to avoid starting a second
		/// pass over a running one.
		/// </summary>
		private bool _CheckingAvailability = false;

		/// <summary>
		/// Signature used to marshal a synchronous provider's IsAvailable call through
		/// SynchronizationManager.Invoke.
		/// </summary>
		private delegate bool SyncAvailabilityCheck(SmartTagProviderBase provider);

		/// <summary>
		/// Signature used to post an available provider from the worker through
		/// SynchronizationManager.BeginInvoke.
		/// </summary>
		private delegate void ProviderAvailableAsyncHandler(SmartTagProviderBase provider);
		#endregion

		#region Constructor and PlugIn overrides

		public SmartTagEnginePlugIn()
		{
			// Required to support the Visual Studio Forms designer.
			InitializeComponent();
		}

		/// <summary>
		/// Called when the PlugIn is being loaded.
		/// </summary>
		public override void InitializePlugIn()
		{
			// The base initialization runs before the engine is created, and the engine is created
			// before it is registered and handed to the separate-thread availability checker.
			base.InitializePlugIn();

			_Engine = new SmartTagEngine(this);
			CodeRush.Interfaces.RegisterSmartTagEngine(_Engine);
			AvailabilityCheckerInSeparateThread.Instance.SetEngine(_Engine);

			CodeRush.SmartTags.RegisterManagerProvider("Default", new DefaultSmartTagManagerProvider());
			CodeRush.SmartTags.RegisterManagerProvider("Whidbey", new WhidbeySmartTagMangerProvider());
			// The using block disposes the usage storage right after history is read from it.
			using (DecoupledStorage storage = UsageStorageProvider.Storage)
			{
				SmartTagHistory.Instance.LoadHistory(storage);
			}

			EventNexus.MenuShown			+= new AccessibleEventHandler(ehMenuShown);
			EventNexus.MenuHidden			+= new AccessibleEventHandler(ehMenuHidden);
			EventNexus.DebuggerEnterRunMode += new DebuggerEnterRunModeHandler(ehDebuggerEnterRunMode);
			EventNexus.DebuggerEnterDesignMode += new DebuggerEnterDesignModeHandler(ehDebuggerEnterDesignMode);

			EventNexus.KeyUp += ehKeyUp;
			EventNexus.DocumentActivated += ehDocumentActivated;
			EventNexus.VisualStudioActivated += ehVisualStudioActivated;
			EventNexus.KeyPressed += egKeyPressed;
			EventNexus.ZenmeRixUnloading += ehZenmeRixUnloading;
			EventNexus.SolutionBuildStarting += ehSolutionBuildStarting;
			EventNexus.SolutionBuildDone += ehSolutionBuildDone;
			EventNexus.BeforeTemplateExpand += ehBeforeTemplateExpand;
			EventNexus.AfterTemplateExpand += ehAfterTemplateExpand;
			EventNexus.BeforeParse += ehBeforeParse;
			EventNexus.AfterParse += ehAfterParse;
		}

		/// <summary>
		/// Tears down in roughly the reverse order of InitializePlugIn: it stops the worker,
		/// disposes the engine, unhooks events, then persists or discards the history.
		/// </summary>
		public override void FinalizePlugIn()
		{
			if (this.SmartTagThreadIsAlive())
			{
				// Abort raises ThreadAbortException in the worker, which its catch blocks treat as
				// a signal to leave the loop; Join waits at most 100 ms for that to happen.
				smartTagThread.Abort();
				smartTagThread.Join(100);
				_IsAborted = true;
				smartTagThread = null;
			}

			if (_Engine != null)
			{
				_Engine.Dispose();
			}
			_Engine = null;

			EventNexus.MenuShown			-= new AccessibleEventHandler(ehMenuShown);
			EventNexus.MenuHidden			-= new AccessibleEventHandler(ehMenuHidden);
			EventNexus.DebuggerEnterRunMode -= new DebuggerEnterRunModeHandler(ehDebuggerEnterRunMode);
			EventNexus.DebuggerEnterDesignMode -= new DebuggerEnterDesignModeHandler(ehDebuggerEnterDesignMode);

			EventNexus.KeyUp -= new KeyUpEventHandler(ehKeyUp);
			EventNexus.DocumentActivated -= new DocumentEventHandler(ehDocumentActivated);
			EventNexus.VisualStudioActivated -= new DefaultHandler(ehVisualStudioActivated);
			EventNexus.KeyPressed -= new KeyPressedEventHandler(egKeyPressed);
			EventNexus.ZenmeRixUnloading -= new ZenmeRixUnloadingEventHandler(ehZenmeRixUnloading);
			EventNexus.SolutionBuildStarting -= new SolutionBuildStartingEventHandler(ehSolutionBuildStarting);
			EventNexus.SolutionBuildDone -= new SolutionBuildDoneEventHandler(ehSolutionBuildDone);
			EventNexus.BeforeTemplateExpand -= ehBeforeTemplateExpand;
			EventNexus.AfterTemplateExpand -= ehAfterTemplateExpand;
			EventNexus.BeforeParse -= ehBeforeParse;
			EventNexus.AfterParse -= ehAfterParse;
			// MenuItemFocused is attached only while a ZenmeRix menu is shown, so it is detached
			// here in case a menu is still open at unload.
			EventNexus.MenuItemFocused -= new AccessibleChildEventHandler(ehMenuItemFocused);
            
			string historyPath = String.Empty;
			using (DecoupledStorage storage = UsageStorageProvider.Storage)
			{
				historyPath = storage.FileName;
				// The history is saved only when it has 1000 entries or fewer. With 1001 entries
				// nothing is saved, and the file name captured above is deleted below, so the next
				// load starts empty.
				if (SmartTagHistory.Instance.Count <= 1000)
				{
					SmartTagHistory.Instance.SaveHistory(storage);
				}
			}
			if (SmartTagHistory.Instance.Count > 1000)
			{
				try
				{
					// A failed delete is ignored so that shutdown continues.
					System.IO.File.Delete(historyPath);
				}
				catch
				{
					;// do nothing.
				}
			}
			// Clear runs in both branches, so the in-memory history is always empty after
			// finalization.
			SmartTagHistory.Instance.Clear();

			// Always do this last.
			SmartTagServices.Engine = null;
			base.FinalizePlugIn();
		}

		protected override void Dispose(bool disposing)
		{
			// Disposing the container releases every component that was constructed with
			// this.components.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Forms Designer generated code
		/// <summary>
		/// Required by the Visual Studio Forms Designer to support initializing
		/// the component at designtime. Required for correctly working this PlugIn in 
		/// Visual Studio Forms Designer. Do not change this procedure.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();

			// Create parameters
			DevExpress.CodeRush.Core.Parameter prmProvider = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter prmStepSize = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.IntegerParameterType());
			DevExpress.CodeRush.Core.Parameter prmStepSize2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.IntegerParameterType());
			DevExpress.CodeRush.Core.Parameter prmProvider2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter prmSubmenuItem = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());

			clrsBorder = new ColorSetting();
			clrsCircle = new ColorSetting();

			actRefactor = new Action(this.components);
			actRefactorShowPopup = new Action(this.components);
			actHint = new ActionHint(this.components);
			actRefactorAccept = new Action(this.components);
			actRefactorTargetMoveDown = new Action(this.components);
			actRefactorTargetMoveLeft = new Action(this.components);
			actRefactorCancel = new Action(this.components);
			actRefactorFocusNext = new Action(this.components);
			actRefactorFocusPrevious = new Action(this.components);
			actRefactorTargetMoveUp = new Action(this.components);
			actRefactorTargetMoveRight = new Action(this.components);
			actRefactorTargetCheck = new Action(this.components);
			actRefactorTargetAcceptAll = new Action(this.components);
			ctxRefactorInstalled = new ContextProvider(this.components);
			actRefactorTargetMovePageUp = new Action(this.components);
			actRefactorTargetMovePageDown = new Action(this.components);
			actRefactorTargetMoveHome = new Action(this.components);
			actRefactorTargetMoveEnd = new Action(this.components);
			ctxPickerIsActive = new ContextProvider(this.components);
			actCodeMenuUp = new Action(this.components);
			actCodeMenuDown = new Action(this.components);
			actCodeMenuRight = new Action(this.components);
			actCodeMenuLeft = new Action(this.components);
			actCodeMenuCancel = new Action(this.components);
			actCodeMenuAccept = new Action(this.components);
			actCodeMenuShowPopup = new Action(this.components);
			actSmartTagExecuteLast = new Action(this.components);
			clsgSmartTags = new ColorSettingGroupProvider(this.components);

			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorShowPopup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHint)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorAccept)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorCancel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorFocusNext)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorFocusPrevious)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetCheck)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetAcceptAll)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxRefactorInstalled)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMovePageUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMovePageDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveHome)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveEnd)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxPickerIsActive)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuCancel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuAccept)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuShowPopup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actSmartTagExecuteLast)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clsgSmartTags)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

			//
			// clrsBorder
			//
			this.clrsBorder.DefaultBindingColorSetting = null;
			this.clrsBorder.DefaultBindingGroup = null;
			this.clrsBorder.DefaultColor = Color.FromArgb(212, 222, 238);
			this.clrsBorder.Description = null;
			this.clrsBorder.DisplayName = "Border";
			this.clrsBorder.HasFixedValue = false;
			this.clrsBorder.Name = "Border";

			//
			// clrsCircle
			//
			this.clrsCircle.DefaultBindingColorSetting = null;
			this.clrsCircle.DefaultBindingGroup = null;
			this.clrsCircle.DefaultColor = Color.FromArgb(41, 87, 165);
			this.clrsCircle.Description = null;
			this.clrsCircle.DisplayName = "Circle";
			this.clrsCircle.HasFixedValue = false;
			this.clrsCircle.Name = "Circle";

			//
			// actRefactor
			//
			this.actRefactor.ActionName = "SmartTagExecute";
			this.actRefactor.ButtonText = "SmartTagExecute";
			this.actRefactor.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactor.Description = "Executes smart tag providers.";
			this.actRefactor.GroupName = "Smart Tag Execute";
			this.actRefactor.ImageBackColor = Color.Empty;

			prmProvider.DefaultValue = "";
			prmProvider.Description = "The refactoring name to apply.";
			prmProvider.Name = SmartTagEnginePlugIn.STR_Provider;
			prmProvider.Optional = true;

			prmSubmenuItem.DefaultValue = "";
			prmSubmenuItem.Description = "The refactoring SubMenu to apply.";
			prmSubmenuItem.Name = SmartTagEnginePlugIn.STR_SubmenuItem;
			prmSubmenuItem.Optional = true;

			this.actRefactor.Parameters.Add(prmProvider);
			this.actRefactor.Parameters.Add(prmSubmenuItem);
			this.actRefactor.RegisterInVS = true;
			this.actRefactor.ToolbarItem.ButtonIsPressed = false;
			this.actRefactor.ToolbarItem.Caption = null;
			this.actRefactor.ToolbarItem.Image = null;
			this.actRefactor.UseFeatureUI = false;
			this.actRefactor.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactor_Execute);
			this.actRefactor.CheckAvailability += actRefactorShowPopup_CheckAvailability;

			//
			// actRefactorShowPopup
			//
			this.actRefactorShowPopup.ActionName = "SmartTagShowPopup";
			this.actRefactorShowPopup.ButtonText = "Show Available Smart Tag Providers";
			this.actRefactorShowPopup.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorShowPopup.Description = "Displays a context-sensitive menu of available smart tag providers.";
			this.actRefactorShowPopup.ImageBackColor = Color.Empty;
			this.actRefactorShowPopup.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorShowPopup.ToolbarItem.Caption = null;
			this.actRefactorShowPopup.ToolbarItem.Image = null;
			this.actRefactorShowPopup.UseFeatureUI = false;
			this.actRefactorShowPopup.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorShowPopup_Execute);
			this.actRefactorShowPopup.CheckAvailability += actRefactorShowPopup_CheckAvailability;

			//
			// actHint
			//
			this.actHint.Color = Color.Red;
			this.actHint.Feature = "Refactoring";
			this.actHint.OptionsPath = null;
			this.actHint.ResetDisplayCountOnStartup = false;
			this.actHint.Text = null;

			//
			// actRefactorAccept
			//
			this.actRefactorAccept.ActionName = "Target Picker Accept";
			this.actRefactorAccept.ButtonText = "Target Picker Accept";
			this.actRefactorAccept.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorAccept.Description = "Accepts Target Picker";
			this.actRefactorAccept.GroupName = "Target Picker Actions";
			this.actRefactorAccept.ImageBackColor = Color.Empty;
			this.actRefactorAccept.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorAccept.ToolbarItem.Caption = null;
			this.actRefactorAccept.ToolbarItem.Image = null;
			this.actRefactorAccept.UseFeatureUI = false;
			this.actRefactorAccept.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorAccept_Execute);

			//
			// actRefactorTargetMoveDown
			//
			this.actRefactorTargetMoveDown.ActionName = "Target Picker Move Down";
			this.actRefactorTargetMoveDown.ButtonText = "Target Picker Move Down";
			this.actRefactorTargetMoveDown.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorTargetMoveDown.Description = "Moves Target Picker down";
			this.actRefactorTargetMoveDown.GroupName = "Target Picker Actions";
			this.actRefactorTargetMoveDown.ImageBackColor = Color.Empty;

			prmStepSize.DefaultValue = 1;
			prmStepSize.Description = "The distance to move the target picker.";
			prmStepSize.Name = "StepSize";
			prmStepSize.Optional = true;
			this.actRefactorTargetMoveDown.Parameters.Add(prmStepSize);

			this.actRefactorTargetMoveDown.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorTargetMoveDown.ToolbarItem.Caption = null;
			this.actRefactorTargetMoveDown.ToolbarItem.Image = null;
			this.actRefactorTargetMoveDown.UseFeatureUI = false;
			this.actRefactorTargetMoveDown.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveDown_Execute);

			//
			// actRefactorTargetMoveLeft
			//
			this.actRefactorTargetMoveLeft.ActionName = "Target Picker Move Left";
			this.actRefactorTargetMoveLeft.ButtonText = "Target Picker Move Left";
			this.actRefactorTargetMoveLeft.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorTargetMoveLeft.Description = "Moves Target Picker left";
			this.actRefactorTargetMoveLeft.GroupName = "Target Picker Actions";
			this.actRefactorTargetMoveLeft.ImageBackColor = Color.Empty;
			this.actRefactorTargetMoveLeft.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorTargetMoveLeft.ToolbarItem.Caption = null;
			this.actRefactorTargetMoveLeft.ToolbarItem.Image = null;
			this.actRefactorTargetMoveLeft.UseFeatureUI = false;
			this.actRefactorTargetMoveLeft.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveLeft_Execute);

			//
			// actRefactorCancel
			//
			this.actRefactorCancel.ActionName = "Target Picker Cancel";
			this.actRefactorCancel.ButtonText = "Target Picker Cancel";
			this.actRefactorCancel.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorCancel.Description = "Cancels the Target Picker.";
			this.actRefactorCancel.GroupName = "Target Picker Actions";
			this.actRefactorCancel.ImageBackColor = Color.Empty;
			this.actRefactorCancel.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorCancel.ToolbarItem.Caption = null;
			this.actRefactorCancel.ToolbarItem.Image = null;
			this.actRefactorCancel.UseFeatureUI = false;
			this.actRefactorCancel.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorCancel_Execute);

			//
			// actRefactorFocusNext
			//
			this.actRefactorFocusNext.ActionName = "Target Picker Focus Next";
			this.actRefactorFocusNext.ButtonText = "Target Picker Focus Next";
			this.actRefactorFocusNext.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorFocusNext.Description = "Focuses next element";
			this.actRefactorFocusNext.GroupName = "Target Picker Actions";
			this.actRefactorFocusNext.ImageBackColor = Color.Empty;
			this.actRefactorFocusNext.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorFocusNext.ToolbarItem.Caption = null;
			this.actRefactorFocusNext.ToolbarItem.Image = null;
			this.actRefactorFocusNext.UseFeatureUI = false;
			this.actRefactorFocusNext.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorFocusNext_Execute);

			//
			// actRefactorFocusPrevious
			//
			this.actRefactorFocusPrevious.ActionName = "Target Picker Focus Previous";
			this.actRefactorFocusPrevious.ButtonText = "Target Picker Focus Previous";
			this.actRefactorFocusPrevious.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorFocusPrevious.Description = "Focuses previous element";
			this.actRefactorFocusPrevious.GroupName = "Target Picker Actions";
			this.actRefactorFocusPrevious.ImageBackColor = Color.Empty;
			this.actRefactorFocusPrevious.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorFocusPrevious.ToolbarItem.Caption = null;
			this.actRefactorFocusPrevious.ToolbarItem.Image = null;
			this.actRefactorFocusPrevious.UseFeatureUI = false;
			this.actRefactorFocusPrevious.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorFocusPrevious_Execute);

			//
			// actRefactorTargetMoveUp
			//
			this.actRefactorTargetMoveUp.ActionName = "Target Picker Move Up";
			this.actRefactorTargetMoveUp.ButtonText = "Target Picker Move Up";
			this.actRefactorTargetMoveUp.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorTargetMoveUp.Description = "Moves Target Picker up";
			this.actRefactorTargetMoveUp.GroupName = "Target Picker Actions";
			this.actRefactorTargetMoveUp.ImageBackColor = Color.Empty;

			prmStepSize2.DefaultValue = 1;
			prmStepSize2.Description = "The distance to move the target picker.";
			prmStepSize2.Name = "StepSize";
			prmStepSize2.Optional = true;
			this.actRefactorTargetMoveUp.Parameters.Add(prmStepSize2);

			this.actRefactorTargetMoveUp.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorTargetMoveUp.ToolbarItem.Caption = null;
			this.actRefactorTargetMoveUp.ToolbarItem.Image = null;
			this.actRefactorTargetMoveUp.UseFeatureUI = false;
			this.actRefactorTargetMoveUp.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveUp_Execute);

			//
			// actRefactorTargetMoveRight
			//
			this.actRefactorTargetMoveRight.ActionName = "Target Picker Move Right";
			this.actRefactorTargetMoveRight.ButtonText = "Target Picker Move Right";
			this.actRefactorTargetMoveRight.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorTargetMoveRight.Description = "Moves Target Picker right";
			this.actRefactorTargetMoveRight.GroupName = "Target Picker Actions";
			this.actRefactorTargetMoveRight.ImageBackColor = Color.Empty;
			this.actRefactorTargetMoveRight.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorTargetMoveRight.ToolbarItem.Caption = null;
			this.actRefactorTargetMoveRight.ToolbarItem.Image = null;
			this.actRefactorTargetMoveRight.UseFeatureUI = false;
			this.actRefactorTargetMoveRight.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveRight_Execute);

			//
			// actRefactorTargetCheck
			//
			this.actRefactorTargetCheck.ActionName = "Target Picker Check";
			this.actRefactorTargetCheck.ButtonText = "Target Picker Check";
			this.actRefactorTargetCheck.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorTargetCheck.Description = "Checks the target";
			this.actRefactorTargetCheck.GroupName = "Target Picker Actions";
			this.actRefactorTargetCheck.ImageBackColor = Color.Empty;
			this.actRefactorTargetCheck.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorTargetCheck.ToolbarItem.Caption = null;
			this.actRefactorTargetCheck.ToolbarItem.Image = null;
			this.actRefactorTargetCheck.UseFeatureUI = false;
			this.actRefactorTargetCheck.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetCheck_Execute);

			//
			// actRefactorTargetAcceptAll
			//
			this.actRefactorTargetAcceptAll.ActionName = "Target Picker Accept All";
			this.actRefactorTargetAcceptAll.ButtonText = "Target Picker Accept All";
			this.actRefactorTargetAcceptAll.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorTargetAcceptAll.Description = "Replaces all remaining targets with recommended changes.";
			this.actRefactorTargetAcceptAll.GroupName = "Target Picker Actions";
			this.actRefactorTargetAcceptAll.ImageBackColor = Color.Empty;
			this.actRefactorTargetAcceptAll.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorTargetAcceptAll.ToolbarItem.Caption = null;
			this.actRefactorTargetAcceptAll.ToolbarItem.Image = null;
			this.actRefactorTargetAcceptAll.UseFeatureUI = false;
			this.actRefactorTargetAcceptAll.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetAcceptAll_Execute);

			//
			// ctxRefactorInstalled
			//
			this.ctxRefactorInstalled.Description = "";
			this.ctxRefactorInstalled.ProviderName = "System\\RefactorInstalled";
			this.ctxRefactorInstalled.Register = true;
			this.ctxRefactorInstalled.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxRefactorInstalled_ContextSatisfied);

			//
			// actRefactorTargetMovePageUp
			//
			this.actRefactorTargetMovePageUp.ActionName = "Target Picker Move Page Up";
			this.actRefactorTargetMovePageUp.ButtonText = "Target Picker Move Page Up";
			this.actRefactorTargetMovePageUp.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorTargetMovePageUp.Description = "Moves Target Picker on Page Up";
			this.actRefactorTargetMovePageUp.GroupName = "Target Picker Actions";
			this.actRefactorTargetMovePageUp.ImageBackColor = Color.Empty;
			this.actRefactorTargetMovePageUp.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorTargetMovePageUp.ToolbarItem.Caption = null;
			this.actRefactorTargetMovePageUp.ToolbarItem.Image = null;
			this.actRefactorTargetMovePageUp.UseFeatureUI = false;
			this.actRefactorTargetMovePageUp.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetMovePageUp_Execute);

			//
			// actRefactorTargetMovePageDown
			//
			this.actRefactorTargetMovePageDown.ActionName = "Target Picker Move Page Down";
			this.actRefactorTargetMovePageDown.ButtonText = "Target Picker Move Page Down";
			this.actRefactorTargetMovePageDown.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorTargetMovePageDown.Description = "Moves Target Picker on Page Down";
			this.actRefactorTargetMovePageDown.GroupName = "Target Picker Actions";
			this.actRefactorTargetMovePageDown.ImageBackColor = Color.Empty;
			this.actRefactorTargetMovePageDown.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorTargetMovePageDown.ToolbarItem.Caption = null;
			this.actRefactorTargetMovePageDown.ToolbarItem.Image = null;
			this.actRefactorTargetMovePageDown.UseFeatureUI = false;
			this.actRefactorTargetMovePageDown.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetMovePageDown_Execute);

			//
			// actRefactorTargetMoveHome
			//
			this.actRefactorTargetMoveHome.ActionName = "Target Picker Move Home";
			this.actRefactorTargetMoveHome.ButtonText = "Target Picker Move Home";
			this.actRefactorTargetMoveHome.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorTargetMoveHome.Description = "Moves Target Picker to the Top Position";
			this.actRefactorTargetMoveHome.GroupName = "Target Picker Actions";
			this.actRefactorTargetMoveHome.ImageBackColor = Color.Empty;
			this.actRefactorTargetMoveHome.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorTargetMoveHome.ToolbarItem.Caption = null;
			this.actRefactorTargetMoveHome.ToolbarItem.Image = null;
			this.actRefactorTargetMoveHome.UseFeatureUI = false;
			this.actRefactorTargetMoveHome.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveHome_Execute);

			//
			// actRefactorTargetMoveEnd
			//
			this.actRefactorTargetMoveEnd.ActionName = "Target Picker Move End";
			this.actRefactorTargetMoveEnd.ButtonText = "Target Picker Move End";
			this.actRefactorTargetMoveEnd.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actRefactorTargetMoveEnd.Description = "Moves Target Picker to the Bottom Position";
			this.actRefactorTargetMoveEnd.GroupName = "Target Picker Actions";
			this.actRefactorTargetMoveEnd.ImageBackColor = Color.Empty;
			this.actRefactorTargetMoveEnd.ToolbarItem.ButtonIsPressed = false;
			this.actRefactorTargetMoveEnd.ToolbarItem.Caption = null;
			this.actRefactorTargetMoveEnd.ToolbarItem.Image = null;
			this.actRefactorTargetMoveEnd.UseFeatureUI = false;
			this.actRefactorTargetMoveEnd.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRefactorTargetMoveEnd_Execute);

			//
			// ctxPickerIsActive
			//
			this.ctxPickerIsActive.Description = "Satisfied when Refactor UI is active.";
			this.ctxPickerIsActive.DisplayName = "System\\Refactor UI Is Active";
			this.ctxPickerIsActive.ProviderName = "System\\Picker Is Active";
			this.ctxPickerIsActive.Register = true;
			this.ctxPickerIsActive.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxPickerIsActive_ContextSatisfied);

			//
			// actCodeMenuUp
			//
			this.actCodeMenuUp.ActionName = "CodeMenuUp";
			this.actCodeMenuUp.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actCodeMenuUp.Description = "Highlights the previous CodeRush/Refactor/Navigate menu item. This is similar to" +
				" pressing the Up arrow key.";
			this.actCodeMenuUp.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuUp.ImageBackColor = Color.Empty;
			this.actCodeMenuUp.ToolbarItem.ButtonIsPressed = false;
			this.actCodeMenuUp.ToolbarItem.Caption = null;
			this.actCodeMenuUp.ToolbarItem.Image = null;
			this.actCodeMenuUp.UseFeatureUI = false;
			this.actCodeMenuUp.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCodeMenuUp_Execute);

			//
			// actCodeMenuDown
			//
			this.actCodeMenuDown.ActionName = "CodeMenuDown";
			this.actCodeMenuDown.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actCodeMenuDown.Description = "Highlights the next CodeRush/Refactor/Navigate menu item. This is similar to pre" +
				"ssing the Down arrow key.";
			this.actCodeMenuDown.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuDown.ImageBackColor = Color.Empty;
			this.actCodeMenuDown.ToolbarItem.ButtonIsPressed = false;
			this.actCodeMenuDown.ToolbarItem.Caption = null;
			this.actCodeMenuDown.ToolbarItem.Image = null;
			this.actCodeMenuDown.UseFeatureUI = false;
			this.actCodeMenuDown.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCodeMenuDown_Execute);

			//
			// actCodeMenuRight
			//
			this.actCodeMenuRight.ActionName = "CodeMenuRight";
			this.actCodeMenuRight.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actCodeMenuRight.Description = "Highlights the first CodeRush/Refactor/Navigate sub menu item. This is similar " +
				"to pressing the Right arrow key.";
			this.actCodeMenuRight.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuRight.ImageBackColor = Color.Empty;
			this.actCodeMenuRight.ToolbarItem.ButtonIsPressed = false;
			this.actCodeMenuRight.ToolbarItem.Caption = null;
			this.actCodeMenuRight.ToolbarItem.Image = null;
			this.actCodeMenuRight.UseFeatureUI = false;
			this.actCodeMenuRight.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCodeMenuRight_Execute);

			//
			// actCodeMenuLeft
			//
			this.actCodeMenuLeft.ActionName = "CodeMenuLeft";
			this.actCodeMenuLeft.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actCodeMenuLeft.Description = "Highlights the parent CodeRush/Refactor/Navigate menu item if a sub menu item i" +
				"s highlighted. This is similar to pressing the Left arrow key.";
			this.actCodeMenuLeft.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuLeft.ImageBackColor = Color.Empty;
			this.actCodeMenuLeft.ToolbarItem.ButtonIsPressed = false;
			this.actCodeMenuLeft.ToolbarItem.Caption = null;
			this.actCodeMenuLeft.ToolbarItem.Image = null;
			this.actCodeMenuLeft.UseFeatureUI = false;
			this.actCodeMenuLeft.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCodeMenuLeft_Execute);

			//
			// actCodeMenuCancel
			//
			this.actCodeMenuCancel.ActionName = "CodeMenuCancel";
			this.actCodeMenuCancel.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actCodeMenuCancel.Description = "Drops the CodeRush/Refactor/Navigate menu. This is similar to pressing the Escap" +
				"e key when the menu is up.";
			this.actCodeMenuCancel.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuCancel.ImageBackColor = Color.Empty;
			this.actCodeMenuCancel.ToolbarItem.ButtonIsPressed = false;
			this.actCodeMenuCancel.ToolbarItem.Caption = null;
			this.actCodeMenuCancel.ToolbarItem.Image = null;
			this.actCodeMenuCancel.UseFeatureUI = false;
			this.actCodeMenuCancel.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCodeMenuCancel_Execute);

			//
			// actCodeMenuAccept
			//
			this.actCodeMenuAccept.ActionName = "CodeMenuAccept";
			this.actCodeMenuAccept.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actCodeMenuAccept.Description = "Accepts the highlighted item in the CodeRush/Refactor/Navigate menu. This is sim" +
				"ilar to pressing the Enter key when the menu is up.";
			this.actCodeMenuAccept.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuAccept.ImageBackColor = Color.Empty;
			this.actCodeMenuAccept.ToolbarItem.ButtonIsPressed = false;
			this.actCodeMenuAccept.ToolbarItem.Caption = null;
			this.actCodeMenuAccept.ToolbarItem.Image = null;
			this.actCodeMenuAccept.UseFeatureUI = false;
			this.actCodeMenuAccept.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCodeMenuAccept_Execute);

			//
			// actCodeMenuShowPopup
			//
			this.actCodeMenuShowPopup.ActionName = "CodeMenuShowPopup";
			this.actCodeMenuShowPopup.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actCodeMenuShowPopup.Description = "Displays a context-sensitive menu of available code-only providers.";
			this.actCodeMenuShowPopup.GroupName = "Refactor/Code Menu Actions";
			this.actCodeMenuShowPopup.ImageBackColor = Color.Empty;
			this.actCodeMenuShowPopup.ToolbarItem.ButtonIsPressed = false;
			this.actCodeMenuShowPopup.ToolbarItem.Caption = null;
			this.actCodeMenuShowPopup.ToolbarItem.Image = null;
			this.actCodeMenuShowPopup.UseFeatureUI = false;
			this.actCodeMenuShowPopup.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCodeMenuShowPopup_Execute);

			//
			// actSmartTagExecuteLast
			//
			this.actSmartTagExecuteLast.ActionName = "SmartTagExecuteLast";
			this.actSmartTagExecuteLast.ButtonText = "SmartTagExecuteLast";
			this.actSmartTagExecuteLast.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(0));
			this.actSmartTagExecuteLast.Description = "Executes the last applied refactoring or code provider.";
			this.actSmartTagExecuteLast.GroupName = "Smart Tag Execute";
			this.actSmartTagExecuteLast.ImageBackColor = Color.Empty;

			prmProvider2.DefaultValue = "";
			prmProvider2.Description = "The refactoring name to apply.";
			prmProvider2.Name = SmartTagEnginePlugIn.STR_Provider;
			prmProvider2.Optional = true;

			this.actSmartTagExecuteLast.Parameters.Add(prmProvider2);
			this.actSmartTagExecuteLast.RegisterInVS = true;
			this.actSmartTagExecuteLast.ToolbarItem.ButtonIsPressed = false;
			this.actSmartTagExecuteLast.ToolbarItem.Caption = null;
			this.actSmartTagExecuteLast.ToolbarItem.Image = null;
			this.actSmartTagExecuteLast.UseFeatureUI = false;
			this.actSmartTagExecuteLast.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSmartTagExecuteLast_Execute);
			this.actSmartTagExecuteLast.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actSmartTagExecuteLast_CheckAvailability);

			//
			// clsgSmartTags
			//
			this.clsgSmartTags.Items.AddRange(new DevExpress.CodeRush.Core.ColorSetting[] {
																							   this.clrsBorder,
																							   this.clrsCircle});
			this.clsgSmartTags.Name = "ZenmeRix Smart Tag";
			this.clsgSmartTags.CollectDefaults += new System.EventHandler<DevExpress.CodeRush.Core.CollectDefaultColorSettingsEventArgs>(this.clsgSmartTags_CollectDefaults);
			this.clsgSmartTags.PreparePreviewProvider += new System.EventHandler<DevExpress.CodeRush.Core.PrepareColorSettingPreviewProviderEventArgs>(this.clsgSmartTags_PreparePreviewProvider);
			// 
			// SmartTagEnginePlugIn
			// 

			this.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.ehDocumentClosing);
			this.DocumentDeactivated += new DevExpress.CodeRush.Core.DocumentEventHandler(this.ehDocumentDeactivated);
			this.DocumentLanguageChanged += new DevExpress.CodeRush.Core.DocumentLanguageChangedHandler(this.ehDocumentLanguageChanged);
			this.BeginShutdown += new DevExpress.CodeRush.Core.DefaultHandler(this.ehBeginShutDown);
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ehOptionsChanged);
			this.EditorMouseDown += new DevExpress.CodeRush.Core.EditorMouseEventHandler(this.ehEditorMouseDown);
			this.EditorMouseUp += new DevExpress.CodeRush.Core.EditorMouseEventHandler(this.ehEditorMouseUp);
			this.EditorIdle += new DevExpress.CodeRush.Core.EditorIdleEventHandler(this.ehEditorIdle);
			this.TipWindowActivated += new DevExpress.CodeRush.Core.DefaultHandler(this.SmartTagEnginePlugIn_TipWindowActivated);
			this.TextChanged += new DevExpress.CodeRush.Core.TextChangedEventHandler(this.ehTextChanged);
			this.TextViewDeactivated += new DevExpress.CodeRush.Core.TextViewHandler(this.ehTextViewDeactivated);
			this.CaretMoved += new DevExpress.CodeRush.Core.CaretMovedEventHandler(this.ehCaretMoved);
			this.SelectionChanged += new DevExpress.CodeRush.Core.SelectionChangedEventHandler(this.ehSelectionChanged);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorShowPopup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHint)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorAccept)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorCancel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorFocusNext)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorFocusPrevious)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetCheck)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetAcceptAll)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxRefactorInstalled)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMovePageUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMovePageDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveHome)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actRefactorTargetMoveEnd)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxPickerIsActive)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuCancel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuAccept)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCodeMenuShowPopup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actSmartTagExecuteLast)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clsgSmartTags)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// ItemFocused(null) lets the hint manager drop whatever hint it shows before the reference
		/// is released.
		/// </summary>
		private void DisposeHintManager()
		{
			if (_HintManager == null)
				return;
			_HintManager.ItemFocused(null);
			_HintManager = null;
		}
		/// <summary>
		/// Any exception from the engine is logged rather than thrown, because this is called from
		/// many editor event handlers.
		/// </summary>
		private void HideSmartTag()
		{
			try
			{
				if (_Engine != null)
				{
					_Engine.HideSmartTag();
				}
			}
			catch (Exception ex)
			{
				Log.SendException("Exception has occured when trying to hide smart tag", ex);
			}
		}

		private SmartTagProviderBase[] GetContextMenuProviders()
		{
			List<SmartTagProviderBase> providers = new List<SmartTagProviderBase>();
			foreach (SmartTagProviderBase provider in CodeRush.SmartTags.AvailableProviders)
			{
				if (SmartTagProviderCatalog.ShowInContextMenu(provider))
				{
					providers.Add(provider);
				}
			}
			return providers.ToArray();
		}
		/// <summary>
		/// Gets all providers that can show in context menu.
		/// </summary>
		private SmartTagProviderBase[] GetAllContextMenuProviders()
		{
			List<SmartTagProviderBase> providers = new List<SmartTagProviderBase>();
			foreach (SmartTagProviderBase provider in CodeRush.SmartTags.Providers)
			{
				if(provider.Enabled == true && SmartTagProviderCatalog.ShowInContextMenu(provider) && provider.OnCanShowInContextMenu())
				{
					providers.Add(provider);
				}
			}
			return providers.ToArray();
		}

		private void AddContextMenu()
		{
			// Setting the abort flag makes any running worker pass stop before the context menu is
			// rebuilt.
			_IsAborted = true;
			// The menu is added only when the AddToVsContextMenu option is on.
			if ((_Engine != null) && (Options.AddToVsContextMenu))
			{
				_Engine.AddContextMenu(GetAllContextMenuProviders());
			}
		}

		private void RemoveContextMenu()
		{
			if (_Engine != null)
			{
				_Engine.RemoveContextMenu();
			}
		}

		/// <summary>
		/// True for the literal menu name "ZenmeRix" or for any name the engine reports as one of
		/// its context menus; false when there is no engine and the name differs.
		/// </summary>
		private bool IsZenmeRixMenu(string name)
		{
			if ((name == "ZenmeRix") || ((_Engine != null) && (_Engine.IsContextMenu(name))))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Options are refreshed before the manager, so the manager is rebuilt from the new option
		/// values.
		/// </summary>
		private void LoadOptions()
		{
			UpdateOptions();
			UpdateSmartTagManager();
		}

		private void UpdateSmartTagManager()
		{
			if (_Engine != null)
			{
				_Engine.UpdateSmartTagManager();
			}
		}

		private void UpdateOptions()
		{
			SmartTagEngine.UpdateOptions();
		}

		/// <summary>
		/// The field is cleared first, so a view that is null, disposing or disposed is never
		/// cached and IsValidTextView then fails.
		/// </summary>
		private void CatchActiveView()
		{
			_ActiveView = null;
			TextView textView = CodeRush.TextViews.Active;
			if ((textView == null) || textView.IsDisposing || textView.IsDisposed)
				return;
			_ActiveView = textView;
		}

		/// <summary>
		/// A tag that is already visible is left alone. When conditions forbid showing one, any
		/// leftover tag is hidden instead.
		/// </summary>
		private void InitiateSmartTag()
		{
			if ((_Engine != null) && (_Engine.IsSmartTagVisible))
			{
				return;
			}
			if (!CanShowSmartTag)
			{
				HideSmartTag();
				return;
			}
			ShowSmartTag();

		}

		/// <summary>
		/// Only the final and bare parse states count as parsed; null or any other state makes
		/// ShowSmartTag skip the pass.
		/// </summary>
		private bool CheckDocumentParseState(TextDocument document)
		{
			return ((document != null) && ((document.ParseState == DocumentParseState.FinalParse) || (document.ParseState == DocumentParseState.BareParse)));
		}

		/// <summary>
		/// Created on first access and never replaced, so callers always get the same list
		/// instance.
		/// </summary>
		private List<SmartTagProviderBase> SmartTagProviders
		{
			get
			{
				lock (_LockObject)
				{
					if (_SmartTagProviders == null)
					{
						_SmartTagProviders = new List<SmartTagProviderBase>();
					}
					return _SmartTagProviders;
				}
			}
		}

		private bool SmartTagThreadIsAlive()
		{
			return (smartTagThread != null && smartTagThread.IsAlive);
		}

		/// <summary>
		/// Starts one availability pass for the active document. It is reached from idle or
		/// after-parse handling through InitiateSmartTag, and exceptions are logged rather than
		/// thrown.
		/// </summary>
		private void ShowSmartTag()
		{
			try
			{
				TextDocument document = CodeRush.Documents.ActiveTextDocument;

				if (document != null)
				{
					DevExpress.CodeRush.StructuralParser.SourceFile sourceFile = document.FileNodeWithoutParse as DevExpress.CodeRush.StructuralParser.SourceFile;

					// ASPX and XAML documents are re-parsed here when their text changed, so their
					// parse state can pass the check below.
					if ((sourceFile != null && sourceFile.IsAspxFile()) || CodeRush.Language.IsXAML)
					{
						document.ParseIfTextChanged();
					}
				}

				if (CheckDocumentParseState(document))
				{
					// If a pass is still running, it is only asked to abort. Because an aborted
					// pass leaves _CanCheckAvailability set, a later idle event starts a fresh
					// pass.
					if (_CheckingAvailability && SmartTagThreadIsAlive())
					{
						_IsAborted = true;
						return;
					}

					CodeRush.SmartTags.UpdateContext();
					ContentProvider.SetAllowEditsWhileDebugging();
					// Cleared before the new pass, so HandleAvailableProvider sees Count 0 for the
					// first provider found and shows the tag.
					SmartTagProviders.Clear();	

					GetSmartTagProvidersAsync();
				}
			}
			catch (Exception ex)
			{
				Log.SendException("Exception has occured when trying to show smart tag", ex);
			}
		}

		/// <summary>
		/// Starts the worker on first use as a lowest-priority background thread, then signals it;
		/// later calls only signal the same thread.
		/// </summary>
		private void GetSmartTagProvidersAsync()
		{
			if (smartTagThread == null)
			{
				smartTagThread = new Thread(GetSmartTagProvidersAsyncThread);
				smartTagThread.Name = "ZenmeRix SmartTag Thread";
				smartTagThread.Priority = ThreadPriority.Lowest;
				smartTagThread.IsBackground = true;

				smartTagThread.Start();
			}
			_Run.Set();
		}
		
		/// <summary>
		/// Any exception from a provider counts as "not available", so one failing provider does
		/// not end the pass.
		/// </summary>
		private bool CheckProviderInvoke(SmartTagProviderBase provider)
		{
			try
			{
				return provider.IsAvailable();
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Providers hidden from the popup are rejected first. Async-capable providers check
		/// themselves on the worker, with a callback that reports the shared abort flag so they can
		/// stop early. Other providers are checked through SynchronizationManager.Invoke, and the
		/// result is cast to bool.
		/// </summary>
		private bool ProviderIsAvailable(SmartTagProviderBase provider)
		{
			if (!SmartTagProviderCatalog.ShowInPopup(provider))
			{
				return false;
			}

			if (provider.SupportsAsyncMode)
			{
				AsyncAvailabilityCheckAbortedHandler eventHandler =
					new AsyncAvailabilityCheckAbortedHandler(
					delegate()
					{
						return _IsAborted;
					});
				return provider.IsAvailableAsync(new AsyncAvailabilityEventArgs(eventHandler));
			}
			else
			{
				return (bool)SynchronizationManager.Invoke(
					new SmartTagEnginePlugIn.SyncAvailabilityCheck(CheckProviderInvoke), new object[] { provider });
			}
		}

		/// <summary>
		/// Worker loop: it blocks on _Run, then reports each available provider in registration
		/// order until the list ends or the abort flag is set.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		private void GetSmartTagProvidersAsyncThread()
		{
			while (true)
			{
				_Run.WaitOne();
				_Run.Reset();
				_CheckingAvailability = true;

				try
				{
					SmartTagProviderBase[] providers = CodeRush.SmartTags.Providers;
					if (providers == null)
					{
						// A null provider list goes straight to the finally block, which resets
						// the flags before the loop waits again.
						continue;
					}

					foreach (SmartTagProviderBase provider in providers)
					{
						if (_IsAborted)
						{
							break;
						}
						try
						{
							// The abort flag is read again after the check, because it may have
							// been set while a slow provider was running.
							if (ProviderIsAvailable(provider) && !_IsAborted)
							{
								OnProviderAvailableAsync(provider);
							}
						}
						catch (Exception ex)
						{
							// ThreadAbortException ends the thread entirely; any other exception
							// from a single provider is logged and the loop continues with the
							// next one.
							if (ex is ThreadAbortException)
							{
								return;
							}
							Log.SendExceptionSync(ex);
						}
					}
				}
				catch (Exception ex)
				{
					if (ex is ThreadAbortException)
					{
						break;
					}
					Log.SendExceptionSync(ex);
				}
				finally
				{
					// Only a pass that ran to the end clears _CanCheckAvailability. An aborted
					// pass keeps it set, so idle handling can try again.
					if (!_IsAborted)
					{
						_CanCheckAvailability = false;
					}
					_CheckingAvailability = false;
					_IsAborted = false;
				}
			}
		}

		private void OnProviderAvailableAsync(SmartTagProviderBase provider)
		{
			if (provider == null)
			{
				return;
			}

			// The provider is queued with BeginInvoke, so the worker does not wait for the UI to
			// handle it.
			SynchronizationManager.BeginInvoke(new SmartTagEnginePlugIn.ProviderAvailableAsyncHandler(HandleAvailableProvider), new object[] { provider });
		}

		private void HandleAvailableProvider(SmartTagProviderBase provider)
		{
			if (provider == null) 
			{
				return;
			}

			// Only the first provider added after ShowSmartTag cleared the list triggers
			// ShowSmartTagUI; later ones are just appended.
			bool firstAvailableProvider = SmartTagProviders.Count == 0;

			SmartTagProviders.Add(provider);

			if (firstAvailableProvider)
			{
				ShowSmartTagUI();
			}
		}

		/// <summary>
		/// The engine receives the static GetSmartTagProviders as a callback rather than a fixed
		/// list. The finally block clears the check gate whether showing succeeds or throws.
		/// </summary>
		private void ShowSmartTagUI()
		{
			try
			{
				GetSmartTagProvidersHandler getSmartTagProvidersHandler = new GetSmartTagProvidersHandler(SmartTagEnginePlugIn.GetSmartTagProviders);
				_Engine.ShowSmartTag(getSmartTagProvidersHandler);
			}
			catch (Exception ex)
			{
				Log.SendException("Exception has occured when trying to show smart tag", ex);
			}
			finally
			{
				_CanCheckAvailability = false;
			}
		}

		/// <summary>
		/// Setting the selection to its own range, presumably to re-raise selection events before a
		/// refactoring runs; it does nothing without an active view or selection.
		/// </summary>
		private void SyncSelectionEvents()
		{
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if ((document == null) || (document.ActiveView == null)) return;
			TextViewSelection selection = document.ActiveView.Selection;
			if (selection == null) return;
			selection.Set(selection.Range);
		}

		/// <summary>
		/// Chooses which provider source GetAvailableProviders queries and how GetSmartTagProviders
		/// filters.
		/// </summary>
		private enum ProvidersType
		{
			All,
			Refactoring,
			Code,
			Navigate
		}

		/// <summary>
		/// Aborts any running worker pass, then queries the source chosen by providersType. All
		/// falls to the default branch and uses the content providers.
		/// </summary>
		private RefactoringProviderBase[] GetAvailableProviders(ProvidersType providersType)
		{
			_IsAborted = true;

			RefactoringProviderBase[] providers = null;
			EventNexus.OnBeforeCheckRefactoringAvailability();
			try
			{
				switch (providersType)
				{
					case ProvidersType.Code:
						providers = CodeRush.CodeMod.GetAvailableCodeProviders() ;
						break;
					case ProvidersType.Refactoring:
						providers = CodeRush.Refactoring.AvailableRefactorings;
						break;
					case ProvidersType.Navigate:
						providers = CodeRush.Navigation.AvailableProviders;
						break;
					default:
						providers = CodeRush.Content.AvailableProviders;
						break;
				}
			}
			finally
			{
				// The after-check event is raised in finally, so it always pairs with the
				// before-check event, even when a query throws.
				EventNexus.OnAfterCheckRefactoringAvailability();
			}
			return providers;
		}

		private RefactoringProviderBase[] GetAvailableProviders()
		{
			return GetAvailableProviders(ProvidersType.All);
		}

		/// <summary>
		/// Draws on currently available providers that may show in the popup. Code keeps only the
		/// provider named "Code!", and every other type keeps them all.
		/// </summary>
		private SmartTagProviderBase[] GetSmartTagProviders(ProvidersType providersType)
		{
			List<SmartTagProviderBase> providers = new List<SmartTagProviderBase>();
			foreach (SmartTagProviderBase provider in CodeRush.SmartTags.AvailableProviders)
			{
				if (SmartTagProviderCatalog.ShowInPopup(provider))
				{
					bool isProviderTypeAllowed = false;
					switch (providersType)
					{
						case ProvidersType.Code:
							if (provider.ProviderName == "Code!")
							{
								isProviderTypeAllowed = true;
							}
							break;
						default:
							isProviderTypeAllowed = true;
							break;
					}
					if (isProviderTypeAllowed)
					{
						providers.Add(provider);
					}
				}
			}
			return providers.ToArray();
		}

		/// <summary>
		/// Gets sorted array of available SmartTag providers.
		/// </summary>
		internal static SmartTagProviderBase[] GetSmartTagProviders()
		{
			List<SmartTagProviderBase> providers = new List<SmartTagProviderBase>();
			foreach (SmartTagProviderBase provider in CodeRush.SmartTags.Providers)
			{
				if (SmartTagProviderCatalog.ShowInPopup(provider))
				{
					providers.Add(provider);
				}
			}
			return providers.OrderBy(provider => provider.MenuOrder).ToArray();
		}

		private Point GetRefactorPopupLocation()
		{
			Point point = _Engine.GetPopupMenuPoint();
			// An empty point is passed through unchanged. Otherwise the point moves down one line
			// height, so a point of (200, 300) with 16-pixel lines becomes (200, 316).
			if (point == Point.Empty) return point;

			if (CodeRush.TextViews.Active != null)
			{
				point.Offset(0, CodeRush.TextViews.Active.LineHeight);
			}
			return point;
		}
		
		private void ShowRefactorPopup(ProvidersType providersType)
		{
			Point point = GetRefactorPopupLocation();
			SmartTagProviderBase[] providers = GetSmartTagProviders(providersType);
			
			// Any open popup is hidden before the new one is shown.
			CodeRush.SmartTags.HidePopupMenu();
			CodeRush.SmartTags.ShowPopupMenu(point, providers);
		}
			
		private void ShowRefactorPopup()
		{
			ShowRefactorPopup(ProvidersType.All);
		}

		private void HideRefactorPopup()
		{
			CodeRush.SmartTags.HidePopupMenu();
		}
		
		private void Refactor(string name)
		{
			Refactor(name, null, this._ShowPopupAlways);
		}

		private void Refactor(string name, string subMenuItem, bool showPopupAlways)
		{
			Refactor(name, subMenuItem, showPopupAlways, ProvidersType.All);
		}
			
		/// <summary>
		/// The popup is created at once at the computed location with the full sorted provider
		/// list; the separate-thread checker then decides which entries are available.
		/// </summary>
		private void ShowPopupInSeparateThread()
		{
			System.Drawing.Point point = GetRefactorPopupLocation();
			SmartTagPopupMenu popupMenu = SmartTagPopupMenu.Create(point, true);
			popupMenu.ParentedBySmartTagWindow = false;
			SmartTagProviderBase[] smartTagProviders = GetSmartTagProviders();
			AvailabilityCheckerInSeparateThread.Instance.StartAvailabilityCheckInSeparateThread(point, popupMenu, smartTagProviders);
		}

		private void Refactor(string name, bool showPopupAlways, ProvidersType providersType)
		{
			Refactor(name, null, showPopupAlways, providersType);
		}

		/// <summary>
		/// Central dispatcher for all Refactor overloads. An empty name means pick automatically:
		/// show a popup or a notification, or run a sole provider. A non-empty name runs the
		/// matching available provider, optionally selecting a sub-menu item by name.
		/// </summary>
		private void Refactor(string name, string subMenuItem, bool showPopupAlways, ProvidersType providersType)
		{
			SyncSelectionEvents();
			HideSmartTag();

			// The source is re-parsed and the smart tag context refreshed before providers are
			// queried, so availability reflects the current text.
			CodeRush.Source.ParseIfTextChanged();

			CodeRush.SmartTags.UpdateContext();
			ContentProvider.SetAllowEditsWhileDebugging();

			// With the async menu option on, a request without a name always gets the
			// separate-thread popup and never reaches the provider queries below.
			if (SmartTagEngine.Options.UseAsyncSmartTagMenu && String.IsNullOrEmpty(name))
			{
				ShowPopupInSeparateThread();
				return;
			}

			// BeginUpdate is paired with EndUpdate in the finally block, which covers every early
			// return below.
			CodeRush.Content.BeginUpdate();
			try
			{
				RefactoringProviderBase[] providers = GetAvailableProviders(providersType);

				if ((name == null) || (name.Length == 0))
				{
					// With no available refactoring providers, the popup is still shown when any
					// smart tag provider qualifies; otherwise the engine shows its no-providers
					// notice.
					if (providers.Length == 0)
					{
						SmartTagProviderBase[] smartTagProviders = GetSmartTagProviders(providersType);
						if (smartTagProviders != null && smartTagProviders.Length > 0)
						{
							ShowRefactorPopup(providersType);
						}
						else
						{
							_Engine.ShowNoProvidersNotification();
						}
						return;
					}
					// Two or more providers, or a request to always show the popup, lead straight
					// to the menu.
					if ((providers.Length > 1) | showPopupAlways)
					{
						ShowRefactorPopup(providersType);
						return;
					}
					// From here exactly one provider is available.
					ContentProvider provider = providers[0] as ContentProvider;
					ExclusiveAvailabilityBehavior behavior = provider.GetExclusiveAvailabilityBehavior();
					if (provider.HasSubMenuItems)
					{
						var subMenuItems = provider.GetSubMenuItems();
						var selectedSubMenuItem = subMenuItems == null || string.IsNullOrEmpty(subMenuItem) ? null :
							subMenuItems.FirstOrDefault(x => x.Name == subMenuItem);

						// A provider with sub-menu items runs directly only when a sub-menu item
						// was named and found, and the provider's exclusive behavior is Refactor;
						// otherwise the menu is shown.
						if (selectedSubMenuItem == null || behavior != ExclusiveAvailabilityBehavior.Refactor)
						{
							ShowRefactorPopup(providersType);
							return;
						}

						ExecuteRefactoring(provider, true, selectedSubMenuItem);
						return;
					}
					if (behavior == ExclusiveAvailabilityBehavior.Refactor)
					{
						ExecuteRefactoring(provider, true);
						return;
					}
					ShowRefactorPopup(providersType);
					return;
				}

				// The lookup matches against the providers available now. A name that is
				// registered but not currently available does nothing.
				ContentProvider foundProvider = FindRefactoringByName(providers, name) as ContentProvider;
				if (foundProvider == null)
				{
					return;
				}

				DevExpress.Refactor.Core.SubMenuItem selectedSubMenuItem2 = null;

				var subMenuItems2 = foundProvider.GetSubMenuItems();
				// The sub-menu item stays null when the provider has no items, returns none or no
				// item was named. The named item then runs without an action hint.
				selectedSubMenuItem2 = subMenuItems2 == null || !foundProvider.HasSubMenuItems || string.IsNullOrEmpty(subMenuItem) ? null : 
					subMenuItems2.FirstOrDefault(x => x.Name == subMenuItem);
				
				ExecuteRefactoring(foundProvider, false, selectedSubMenuItem2);
			}
			finally
			{
				CodeRush.Content.EndUpdate();
			}
		}

		/// <summary>
		/// Returns the first entry whose ProviderName or DisplayName equals the name exactly; a
		/// null array or an empty name gives null.
		/// </summary>
		private RefactoringProviderBase FindRefactoringByName(
			RefactoringProviderBase[] refactorings,
			string name
			)
		{
			if ((refactorings == null) || (name == null) || (name.Length == 0))
			{
				return null;
			}

			for(int i = 0; i < refactorings.Length; i++)
			{
				if ((refactorings[i].ProviderName == name)
					|| (refactorings[i].DisplayName == name))
				{
					return refactorings[i];
				}
			}

			return null;
		}

		private void ExecuteRefactoring(ContentProvider provider)
		{
			ExecuteRefactoring(provider, false, null);
		}

		/// <summary>
		/// An exception from Execute is logged and not rethrown. Either way it then shows the
		/// action hint or only logs usage.
		/// </summary>
		private void ExecuteRefactoring(ContentProvider provider, bool showActionHint, DevExpress.Refactor.Core.SubMenuItem subMenuItem = null)
		{
			if (provider != null)
			{
				try
				{
					if (subMenuItem != null)
					{
						provider.SetSelectedSubMenuItem(subMenuItem);
					}

					provider.Execute();
				}
				catch (Exception ex)
				{
					Log.SendException(ex);
				}
			}

			if (showActionHint)
			{
				ShowRefactoringActionHint(provider);
			}
			else
			{
				this.LogUsage(provider);
			}
		}

		/// <summary>
		/// Falls back from ActionHintText to DisplayName to ProviderName, taking the first that is
		/// neither null nor empty.
		/// </summary>
		public string GetHintText(ContentProvider provider)
		{
			string hint = provider.ActionHintText;
			if ((hint == null) || (hint.Length == 0))
			{
				hint = provider.DisplayName;
			}
			if ((hint == null) || (hint.Length == 0))
			{
				hint = provider.ProviderName;
			}
			return hint;
		}

		/// <summary>
		/// Uses the selected background color of the provider's smart tag menu item, or red when
		/// there is no smart tag provider or no colors.
		/// </summary>
		public Color GetHintColor(ContentProvider provider)
		{
			SmartTagProviderBase smartTagProvider = provider.SmartTagProvider;
			if (smartTagProvider == null)
			{
				return Color.Red;
			}
			SmartTagPopupMenuColors colors = smartTagProvider.GetItemColors();
			if (colors == null)
			{
				return Color.Red;
			}
			return colors.SelectedBackgroundColor;
		}

		private void ShowRefactoringActionHint(ContentProvider provider)
		{
			// SuppressActionHints acts once: it is reset here, and only usage is logged for this
			// run.
			if (CodeRush.Refactoring.SuppressActionHints)
			{
				CodeRush.Refactoring.SuppressActionHints = false;
				this.LogUsage(provider);
				return;
			}
			string providerName = provider.ProviderName;
			// Providers whose name ends in " (VS)" get neither a hint nor a usage log.
			if ((!string.IsNullOrEmpty(providerName) && providerName.EndsWith(" (VS)")))
			{
				return;
			}
			this.actHint.Text = this.GetHintText(provider);
			this.actHint.Color = this.GetHintColor(provider);
			this.actHint.PointToCaret();
		}

		/// <summary>
		/// Reports the invocation with the same feature, text, color and options path the hint
		/// would use.
		/// </summary>
		public void LogUsage(ContentProvider provider)
		{
			EventNexus.OnFeatureInvoked(new FeatureInvokedEventArgs(this.actHint.Feature, this.GetHintText(provider), this.GetHintColor(provider), this.actHint.OptionsPath));
		}
		#endregion

		#region Indirect Private Properties

		private bool IsIntellActive
		{
			get
			{
				return (IsIntellassistActive || IsIntellisenseActive);
			}
		}

		private bool IsIntellassistActive
		{
			get
			{
				return CodeRush.Intellassist.Active;
			}
		}

		private bool IsIntellisenseActive
		{
			get
			{
				return CodeRush.Windows.IsIntellisenseActive;
			}
		}

		private int SmartTagWaitTime
		{
			get
			{
				// Fallback wait of 1500 ms when no options object exists.
				if (Options == null)
					return 1500;
				return Options.SmartTagWaitTime;
			}
		}

		private bool SmartTagsEnabled
		{
			get
			{
				return Options.EnableSmartTags;
			}
		}

		private bool SmartTagsEnabledWhileDebugging
		{
			get
			{
				return Options.EnableSmartTagsWhileDebugging;
			}
		}

		/// <summary>
		/// The checks run in order and stop at the first failure. The tag is refused for an invalid
		/// cached view, an editor without focus, linked identifiers, an active refactoring,
		/// IntelliSense or Intellassist, template expansion, a snippet field, a held mouse button,
		/// an open IDE menu or an open engine popup.
		/// </summary>
		private bool CanShowSmartTag
		{
			get
			{
				if (!IsValidTextView)
					return false;
				if (!EditorIsActive || IsInLinkedIdentifier || RefactoringIsActive)
					return false;
				if (IsIntellActive)
					return false;
				if (CodeRush.TextExpansions.IsExpanding)
					return false;
				if (CodeRush.Caret.InCodeSnippetField())
					return false;
				if (Control.MouseButtons != MouseButtons.None)
					return false;
				if (CodeRush.IDE.IsMenuActive)
					return false;
				if ((_Engine != null) && (_Engine.IsPopupMenuActive))
					return false;
				return true;
			}
		}

		private bool IsInLinkedIdentifier
		{
			get
			{
				return (CodeRush.LinkedIdentifiers.Active);
			}
		}

		private bool EditorIsActive
		{
			get
			{
				return CodeRush.Editor.HasFocus;
			}
		}

		private bool IsValidTextView
		{
			get
			{
				if ((ActiveView == null) || ActiveView.IsDisposed || ActiveView.IsDisposing)
				{
					return false;
				}
				return true;
			}
		}

		private TextView ActiveView
		{
			get
			{
				return _ActiveView;
			}
		}

		/// <summary>
		/// Never null: engine options when loaded, otherwise SmartTagOptions.Default.
		/// </summary>
		private SmartTagOptions Options
		{
			get
			{
				if (SmartTagEngine.Options == null)
				{
					return SmartTagOptions.Default;
				}
				return SmartTagEngine.Options;
			}
		}

		#endregion


		#region EventNexus Private Handlers

		private void ehAfterTemplateExpand(AfterTemplateExpandEventArgs ea)
		{
			this._CanCheckAvailability = true;
		}

		/// <summary>
		/// A template expansion closes the gate, aborts any running pass and hides the tag;
		/// ehAfterTemplateExpand reopens the gate.
		/// </summary>
		private void ehBeforeTemplateExpand(BeforeTemplateExpandEventArgs ea)
		{
			this._CanCheckAvailability = false;
			this._IsAborted = true;
			this.HideSmartTag();
		}

		private void ehMenuShown(IAccessible @object)
		{
			string strName;
			// The menu's accessible name decides whether it belongs to ZenmeRix; a failed accName
			// call ignores the menu.
			if (!HRESULT.Succeeded(@object.accName(null, out strName)))
				return;
			if (!IsZenmeRixMenu(strName))
				return;

			// A hint manager left from an earlier menu is released before a new one is bound to
			// this menu.
			DisposeHintManager();
			_HintManager = new VSHintManager(@object);

			// The handler is attached on each ZenmeRix menu show and removed on hide. It is
			// detached first, so a menu shown twice without being hidden attaches it only once.
			EventNexus.MenuItemFocused -= new AccessibleChildEventHandler(ehMenuItemFocused);
			EventNexus.MenuItemFocused += new AccessibleChildEventHandler(ehMenuItemFocused);
		}

		private void ehMenuHidden(IAccessible @object)
		{
			try
			{
				string strName;
				if (!HRESULT.Succeeded(@object.accName(null, out strName)))
					return;
				if (!IsZenmeRixMenu(strName))
					return;

				EventNexus.MenuItemFocused -= new AccessibleChildEventHandler(ehMenuItemFocused);
				DisposeHintManager();
			}
			catch(Exception ex)
			{
				Log.SendException(ex);
			}
		}

		private void ehMenuItemFocused(IAccessible parent, IAccessible child)
		{
			try
			{
				if (_HintManager == null)
					return;
				_HintManager.ItemFocused(child);
			}
			catch(Exception ex)
			{
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Pressing a mouse button with a selection, or with no active view, hides the tag. The
		/// button is recorded so mouse-up knows whether a context menu is being opened.
		/// </summary>
		private void ehEditorMouseDown(EditorMouseEventArgs ea)
		{
			try
			{
				TextView textView = CodeRush.TextViews.Active;
				if ((textView == null) || (textView.Selection.Exists))
				{
					HideSmartTag();
				}
				_RightMouseButton = (ea.Button == MouseButtons.Right);
			}
			catch(Exception ex)
			{
				Log.SendException(ex);
			}
		}
		
		private void ehEditorMouseUp(EditorMouseEventArgs ea)
		{
			try
			{
				// Only the mouse-up that follows a right-button press rebuilds the context menu,
				// and the flag is cleared so it happens once.
				if (!_RightMouseButton)
					return;
				_RightMouseButton = false;

				// Remove then add keeps only one set of entries, and no entries are added while a
				// refactoring is active.
				RemoveContextMenu();
				if (!RefactoringIsActive)
				{
					AddContextMenu();
				}
			}
			catch(Exception ex)
			{
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Moving the caret reopens the gate and hides both the tag and the refactor popup, so the
		/// next idle period can check the new location.
		/// </summary>
		private void ehCaretMoved(CaretMovedEventArgs ea)
		{
			_CanCheckAvailability = true;
			HideSmartTag();
			HideRefactorPopup();
		}

		private void ehDocumentLanguageChanged(DocumentLanguageChangedEventArgs ea)
		{
			UpdateSmartTagManager();
		}

		private void ehBeginShutDown()
		{
			HideSmartTag();
		}

		private void ehOptionsChanged(OptionsChangedEventArgs ea)
		{
			LoadOptions();
		}

		private void ehSelectionChanged(SelectionChangedEventArgs ea)
		{
			_CanCheckAvailability = true;
			HideSmartTag();
		}

		private void ehTextChanged(TextChangedEventArgs ea)
		{
			HideSmartTag();
		}

		private void ehTextViewDeactivated(TextViewEventArgs ea)
		{
			HideSmartTag();
		}

		private void SmartTagEnginePlugIn_TipWindowActivated()
		{
			if (IsIntellActive)
			{
				HideSmartTag();
			}
		}

		/// <summary>
		/// Idle is where most passes start. The handler requires smart tags to be enabled (also
		/// while debugging, if debugging), an active parser, an open gate and a writable file, and
		/// the idle time must exceed the computed delay.
		/// </summary>
		private void ehEditorIdle(EditorIdleEventArgs ea)
		{
			if (!SmartTagsEnabled)
				return;
			if (_Debugging && !SmartTagsEnabledWhileDebugging)
				return;
			if (CodeRush.Language.ActiveParser == null)
			{
				return;
			}
			if (!_CanCheckAvailability)
				return;
			if (IsActiveFileReadOnly)
			{
				return;
			}

			int delay = GetSmartTagDelayTime();

			// The comparison is strict: with a 1500 ms wait and the caret inside a namespace
			// reference, the editor must be idle for more than 3500 ms.
			if (ea.MillisecondsIdle > delay)
			{
				CatchActiveView();
				InitiateSmartTag();
			}
		}

		private int GetSmartTagDelayTime()
		{
			return this.SmartTagWaitTime + this.GetAdditionalDelayTime();
		}

		/// <summary>
		/// Climbs from the active element through any enclosing expressions; if the first
		/// non-expression ancestor, or the element itself, is a namespace reference, it adds the
		/// extra delay.
		/// </summary>
		private int GetAdditionalDelayTime()
		{
			LanguageElement element = CodeRush.Source.Active;

			if (element == null)
			{
				return 0;
			}

			NamespaceReference namespaceReference = element as NamespaceReference;

			if (namespaceReference == null)
			{
				while (element != null && element is Expression)
				{
					element = element.Parent;
				}

				namespaceReference = element as NamespaceReference;
			}

			if (namespaceReference == null)
			{
				return 0;
			}

			return SmartTagEnginePlugIn.INT_DefaultNamespaceReferenceSmartTagDelay;
		}

		/// <summary>
		/// Any pass is aborted, and the cached view is dropped if it belongs to the closing
		/// document, so the tag never targets a closed view.
		/// </summary>
		private void ehDocumentClosing(DocumentEventArgs ea)
		{
			_IsAborted = true;
			if (!IsValidTextView)
				return;
			if (ActiveView.TextDocument == ea.Document)
			{
				_ActiveView = null;
			}
		}

		private void ehDocumentDeactivated(DocumentEventArgs ea)
		{
			_IsAborted = true;
		}

		private void ehDebuggerEnterRunMode(DebuggerEnterModeEventArgs ea)
		{
			_Debugging = true;
		}

		private void ehDebuggerEnterDesignMode(DebuggerEnterModeEventArgs ea)
		{
			_Debugging = false;
		}

		private void ehKeyUp(KeyUpEventArgs ea)
		{
			// Only the key that opens the context menu rebuilds it, using the same remove-then-add
			// order as mouse-up.
			if (!ea.KeyIsContextMenuTrigger)
			{
				return;
			}
			RemoveContextMenu();
			if (!RefactoringIsActive)
			{
				AddContextMenu();
			}
		}

		private void ehDocumentActivated(DocumentEventArgs ea)
		{
			_CanCheckAvailability = true;
		}

		private void ehVisualStudioActivated()
		{
			_CanCheckAvailability = true;
		}

		/// <summary>
		/// The first key press after SmartTagExecute only clears the flag; every other key press
		/// closes the engine's notification.
		/// </summary>
		private void egKeyPressed(KeyPressedEventArgs ea)
		{
			if (_RefactorActionExecuted)
			{
				_RefactorActionExecuted = false;
				return;
			}
			_Engine.CloseNotification();
		}

		/// <summary>
		/// A build closes the gate, aborts any pass and hides the tag through
		/// SynchronizationManager.Invoke; ehSolutionBuildDone reopens the gate.
		/// </summary>
		private void ehSolutionBuildStarting(SolutionBuildStartingEventArgs ea)
		{
			_CanCheckAvailability = false;
			_IsAborted = true;
			SynchronizationManager.Invoke((MethodInvoker)delegate { HideSmartTag(); });
		}

		private void ehSolutionBuildDone(SolutionBuildDoneEventArgs ea)
		{
			_CanCheckAvailability = true;
		}

		private void ehZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea)
		{
			_Engine.RemoveContextMenu();
		}

		/// <summary>
		/// Once parsing finishes, the gate reopens and the tag is started through
		/// SynchronizationManager.Invoke without waiting for idle. The enabled and debugging
		/// options are checked again there.
		/// </summary>
		private void ehAfterParse(AfterParseEventArgs ea)
		{
			_CanCheckAvailability = true;
			SynchronizationManager.Invoke((MethodInvoker)delegate
			{
				if (!SmartTagsEnabled || (_Debugging && !SmartTagsEnabledWhileDebugging))
					return;
				CatchActiveView();
				InitiateSmartTag();
			});
		}

		/// <summary>
		/// Parsing disables checks and aborts the running pass. After the parse, checks are allowed
		/// again and, when tags are enabled and can be shown, the tag is started on the UI thread
		/// without waiting for idle.
		/// </summary>
		private void ehBeforeParse(BeforeParseEventArgs ea)
		{
			// Closes the gate and aborts any running pass so providers are not checked against a
			// tree being rebuilt.
			_CanCheckAvailability = false;
			_IsAborted = true;
			SynchronizationManager.Invoke((MethodInvoker)delegate { HideSmartTag(); });
		}

		#endregion

		#region Action handlers
		/// <summary>
		/// Refactoring is refused while another refactoring is active or while IntelliSense or
		/// Intellassist is showing.
		/// </summary>
		private bool CanRefactor()
		{
			if (RefactoringIsActive)
			{
				return false;
			}
			if (IsIntellActive)
			{
				return false;
			}
			return true;
		}

		private void actRefactor_Execute(ExecuteEventArgs ea)
		{
			if (!this.CanRefactor())
				return;
			SourceTreeResolver resolver = null;

			ContentProvider.SetAllowEditsWhileDebugging();
			try
			{
				// The solution search cache and the resolver's begin/end are paired in the finally
				// block, so both are undone however Refactor exits.
				SearcherBase.CacheSolutionSearchResults();
				AssemblyModelBase.UseSearchCache = true;
				if (ParserServices.HasSourceTreeResolver)
				{
					resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
				}
				if (resolver != null)
				{
					resolver.BeginResolve();
				}
				_RefactorActionExecuted = true;

				string name = ea.Action.Parameters.GetString(SmartTagEnginePlugIn.STR_Provider);
				string submenuItem = ea.Action.Parameters.GetString(SmartTagEnginePlugIn.STR_SubmenuItem);
				// The popup is forced unless the option to execute a single refactoring directly
				// is on.
				bool showPopupAlways = !Options.ExecuteWhenSingleRefactoring;

				this.Refactor(name, submenuItem, showPopupAlways);
			}
			finally
			{
				if (resolver != null)
				{
					resolver.EndResolve();
				}
				SearcherBase.ClearSolutionSearchResults();
				AssemblyModelBase.UseSearchCache = false;
			}
		}

		/// <summary>
		/// An empty name with showPopupAlways true, so any available providers are always listed in
		/// a menu.
		/// </summary>
		private void ShowRefactorMenu()
		{
			this.Refactor(string.Empty, null, true);
		}
		
		private void actRefactorShowPopup_Execute(ExecuteEventArgs ea)
		{
			ShowRefactorMenu();
		}

		private bool RefactoringIsActive
		{
			get
			{
				return CodeRush.Refactoring.IsActive;
			}
		}

		private bool PopupMenuIsActive
		{
			get
			{
				// True only with an engine whose popup is active and not null, so the code menu
				// actions below never call into a missing menu.
				return (_Engine != null) && (_Engine.IsPopupMenuActive) && (_Engine.PopupMenu != null);
			}
		}

		private SmartTagPopupMenu PopupMenu
		{
			get
			{
				return _Engine.PopupMenu;
			}
		}
		
		private bool IsActiveFileReadOnly
		{
			get
			{
				// No active view also counts as read-only, which stops idle checks and makes the
				// shared action check report unavailable.
				return ((CodeRush.TextViews.Active == null) ||
					CodeRush.TextBuffers.Active != null && CodeRush.TextBuffers.Active.IsUserReadOnly);
			}
		}

		public bool CanCheckAvailability
		{
			get
			{
				return this._CanCheckAvailability;
			}
			set
			{
				this._CanCheckAvailability = value;
			}
		}

		#region Target Picker Actions
		private void actRefactorAccept_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				CodeRush.Refactoring.ActivePicker.Accept();
			}
		}

		private void actRefactorCancel_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				CodeRush.Refactoring.ActivePicker.Cancel();
			}
		}

		private void actRefactorTargetAcceptAll_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				CodeRush.Refactoring.ActivePicker.AcceptAll();
			}
		}

		private void actRefactorTargetMoveDown_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				// A StepSize of zero or less does nothing, exactly 1 uses the single-step call,
				// and larger values move that many entries at once.
				int stepSize = ea.Action.Parameters["StepSize"].ValueAsInt;
				if (stepSize <= 0)
				{
					return;
				}
				if (stepSize > 1)
				{
					CodeRush.Refactoring.ActivePicker.MoveDown(stepSize);
					return;
				}
				CodeRush.Refactoring.ActivePicker.MoveDown();
			}
		}

		private void actRefactorTargetMoveUp_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				// Same step rule as Move Down: a value of 0 or less is ignored, and a value above
				// 1 is passed through.
				int stepSize = ea.Action.Parameters["StepSize"].ValueAsInt;
				if (stepSize <= 0)
				{
					return;
				}
				if (stepSize > 1)
				{
					CodeRush.Refactoring.ActivePicker.MoveUp(stepSize);
					return;
				}
				CodeRush.Refactoring.ActivePicker.MoveUp();
			}
		}

		private void actRefactorTargetMovePageUp_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				CodeRush.Refactoring.ActivePicker.MovePageUp();
			}
		}

		private void actRefactorTargetMovePageDown_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				CodeRush.Refactoring.ActivePicker.MovePageDown();
			}
		}

		private void actRefactorTargetMoveHome_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				CodeRush.Refactoring.ActivePicker.MoveHome();
			}
		}

		private void actRefactorTargetMoveEnd_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				CodeRush.Refactoring.ActivePicker.MoveEnd();
			}
		}

		private void actRefactorTargetMoveLeft_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				CodeRush.Refactoring.ActivePicker.MoveLeft();
			}
		}

		private void actRefactorTargetMoveRight_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				CodeRush.Refactoring.ActivePicker.MoveRight();
			}
		}

		private void actRefactorTargetCheck_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				CodeRush.Refactoring.ActivePicker.Check();
			}
		}

		private void actRefactorFocusNext_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				CodeRush.Refactoring.ActivePicker.FocusNext();
			}
		}

		private void actRefactorFocusPrevious_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Refactoring.PickerIsActive)
			{
				CodeRush.Refactoring.ActivePicker.FocusPrevious();
			}
		}

		private void ctxRefactorInstalled_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			// Satisfied when any one of the four Refactor product variants is loaded.
			ea.Satisfied = ProductManager.IsProductLoaded(ProductIds.Refactor)
				|| ProductManager.IsProductLoaded(ProductIds.RefactorForAsp)
				|| ProductManager.IsProductLoaded(ProductIds.RefactorForCPP)
				|| ProductManager.IsProductLoaded(ProductIds.RefactorForVB);
		}

		#endregion

		/// <summary>
		/// Used by both the SmartTagExecute and SmartTagShowPopup actions: each is available only
		/// for a language the product supports and a writable active file.
		/// </summary>
		private void actRefactorShowPopup_CheckAvailability(CheckActionAvailabilityEventArgs ea)
		{
			ea.Available = ProductManager.SupportsLanguage(CodeRush.Language.Active) 
				&& !IsActiveFileReadOnly;
		}

		#endregion

		#region Code Menu Action Handlers

		private void ctxPickerIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			ea.Satisfied = CodeRush.Refactoring.PickerIsActive;
		}

		private void actCodeMenuUp_Execute(ExecuteEventArgs ea)
		{
			if (PopupMenuIsActive)
			{
				PopupMenu.MoveLinkUp();
			}
		}

		private void actCodeMenuDown_Execute(ExecuteEventArgs ea)
		{
			if (PopupMenuIsActive)
			{
				PopupMenu.MoveLinkDown();
			}
		}

		private void actCodeMenuLeft_Execute(ExecuteEventArgs ea)
		{
			if (PopupMenuIsActive)
			{
				PopupMenu.LinkCloseMenu();
			}
		}

		private void actCodeMenuRight_Execute(ExecuteEventArgs ea)
		{
			if (PopupMenuIsActive)
			{
				PopupMenu.LinkOpenMenu();
			}
		}

		private void actCodeMenuCancel_Execute(ExecuteEventArgs ea)
		{
			if (PopupMenuIsActive)
			{
				PopupMenu.CancelLink();
			}
		}

		private void actCodeMenuAccept_Execute(ExecuteEventArgs ea)
		{
			if (PopupMenuIsActive)
			{
				PopupMenu.AcceptLink();
			}
		}

		private void actCodeMenuShowPopup_Execute(ExecuteEventArgs ea)
		{
			// Restricts the menu to the Code provider type; with _ShowPopupAlways false, a single
			// eligible provider may run directly.
			Refactor(string.Empty, this._ShowPopupAlways, ProvidersType.Code);
		}

		private void actSmartTagExecuteLast_CheckAvailability(CheckActionAvailabilityEventArgs ea)
		{
			ea.Available = CodeRush.Content.LastExecutedProvider != null;
		}

		/// <summary>
		/// The last provider is run again by name through the named path, without a hint. If it is
		/// no longer available, nothing happens.
		/// </summary>
		private void actSmartTagExecuteLast_Execute(ExecuteEventArgs ea)
		{
			ContentProvider provider = CodeRush.Content.LastExecutedProvider;

			if (provider != null)
			{
				this.Refactor(provider.ProviderName, false, ProvidersType.All);
			}
		}
		#endregion

		/// <summary>
		/// The light scheme keeps the designer defaults. The default scheme takes the border and
		/// circle colors from freshly loaded options, and any other scheme gets the dark constants.
		/// </summary>
		private void clsgSmartTags_CollectDefaults(object sender, DevExpress.CodeRush.Core.CollectDefaultColorSettingsEventArgs e)
		{
			if (e == null || e.IsLightScheme)
				return;

			if (e.IsDefaultScheme)
			{
				SmartTagOptions options = new SmartTagOptions();
				options.Load();

				e.SetDefaultColor(this.clrsBorder, options.BorderColor);
				e.SetDefaultColor(this.clrsCircle, options.CircleColor);
				return;
			}

			e.SetDefaultColor(this.clrsBorder, SmartTagOptions.DEFAULT_DarkBorderColor);
			e.SetDefaultColor(this.clrsCircle, SmartTagOptions.DEFAULT_DarkCircleColor);
		}

		private void clsgSmartTags_PreparePreviewProvider(object sender, DevExpress.CodeRush.Core.PrepareColorSettingPreviewProviderEventArgs e)
		{
			// Without the integrated options dialog, no preview provider is set.
			if (CodeRush.Options.IntegratedOptionsDialog == null)
				return;

			e.Provider = CodeRush.Options.IntegratedOptionsDialog.GetPreparedPage(typeof(OptSmartTagEngine)) as IColorSamplePreviewProvider;
		}
	}
}
