/*
 * Keeps a tool window of report pages in step with the editor and manages its zoom. Editor events
 * record the caret position, text edits and the active view. On each idle tick of at least 200 ms,
 * the window checks whether the selection, view, caret or text changed since the last report. If
 * so, it asks FilesManager.Manager to build a templates report and navigates the browser once the
 * manager has stopped loading and processing. Color, theme, scheme and options changes reset
 * cached state or styles and refresh the page. A toolbar offers preset and custom zoom values,
 * both stored in Settings.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.PlugInCore;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CR_TrainingWindow;
using DevExpress.ZenmeRix.Controls.Utils;

namespace CR_TrainingWindow {
    /// <summary>
    /// ShowWindow and HideWindow pass this type's GUID to CodeRush.ToolWindows, so this Guid
    /// identifies the window they act on.
    /// </summary>
    [Guid("a1e726e8-1185-461e-bee3-f0ad421ac9e3")][Title("CodeRush")]
    public class TrainingWindow : ToolWindowPlugIn {
        #region main methods
        /// <summary>
        /// Subscribes to the three global change events here; editor events come through the
        /// designer-created events component instead.
        /// </summary>
        public override void InitializePlugIn() {
            ProfilingHelper.Enter();
            base.InitializePlugIn();
            EventNexus.ColorSettingsChanged += EventNexus_ColorSettingsChanged;
            CodeRush.VSSettings.VSThemeChanged += VSSettings_VSThemeChanged;
            SchemesHelper.SchemeChanged += SchemesHelper_SchemeChanged;
            ProfilingHelper.Exit();
        }
        /// <summary>
        /// Removes the same three handlers that InitializePlugIn added, so the plug-in is not
        /// called after it is finalized.
        /// </summary>
        public override void FinalizePlugIn() {
            ProfilingHelper.Enter();
            EventNexus.ColorSettingsChanged -= EventNexus_ColorSettingsChanged;
            SchemesHelper.SchemeChanged -= SchemesHelper_SchemeChanged;
            CodeRush.VSSettings.VSThemeChanged -= VSSettings_VSThemeChanged;
            base.FinalizePlugIn();
            ProfilingHelper.Exit();
        }
        /// <summary>
        /// Drops the cached groups; the GroupsByLanguage property builds a fresh instance on its
        /// next read.
        /// </summary>
        void SchemesHelper_SchemeChanged(System.EventArgs ea) {
            ProfilingHelper.Enter();
            GroupsManager.ResetIdsForUpdate();
            groupsByLanguage = null;
            ProfilingHelper.Exit();
        }
        void events_AfterClosingSolution() {
            ProfilingHelper.Enter();
            FilesManager.Manager.CreateDefaultReport(trainingView.Browser);
            ProfilingHelper.Exit();
        }
        void events_OptionsChanged(OptionsChangedEventArgs ea) {
            // Ignores options changes that do not include this window's own options page.
            if(!ea.OptionsPages.Contains(typeof(OptTrainingWindow)))
                return;
            ProfilingHelper.Enter();
            // Clearing the snapshot makes NeedProcess report a change on the next idle tick, so
            // the report is rebuilt with the new options.
            ResetState();
            FilesManager.Manager.ResetStylePage();
            Settings.OptionsConditionForMnemonis = true;
            ProfilingHelper.Exit();
        }
        void EventNexus_ColorSettingsChanged(ColorSettingsChangedEventArgs ea) {
            ProfilingHelper.Enter();
            // Reacts only when the changed color group is this window's own colors group.
            if(ea.Group != null && ea.Group.FullName == Settings.Colors.FullName) {
                FilesManager.Manager.ResetStylePage();
                // A hidden window gets a rebuilt default page, while a visible one only refreshes
                // what it already shows.
                if(!IsShowing)
                    FilesManager.Manager.CreateDefaultReport(trainingView.Browser);
                else
                    FilesManager.Manager.RefreshBrowser(trainingView.Browser);
            }
            ProfilingHelper.Exit();
        }
        void VSSettings_VSThemeChanged(object sender, EventArgs e) {
            ProfilingHelper.Enter();
            Settings.ReadSettings();
            FilesManager.Manager.ResetStylePage();
            if(IsShowing)
                FilesManager.Manager.RefreshBrowser(trainingView.Browser);
            ProfilingHelper.Exit();
        }
        /// <summary>
        /// With both fields null, the next NeedProcess call sees a different view or no last
        /// position and returns true.
        /// </summary>
        void ResetState() {
            _LastPosition = null;
            _LastTextView = null;
        }
        /// <summary>
        /// Stores the current view and caret as the baseline that NeedProcess compares against, and
        /// clears the text-edit flag.
        /// </summary>
        void SetState() {
            if(_RecentlyChangedLineText) {
                _RecentlyChangedLineText = false;
            }
            _LastPosition = _ActivePosition;
            _LastTextView = CodeRush.TextViews.Active;
        }
        /// <summary>
        /// Clears the snapshot and every in-progress flag, so the idle loop starts over from a
        /// fresh report.
        /// </summary>
        void ResetCondition() {
            ResetState();
            wasLoading = false;
            _WasInProcessing = false;
            wasSelection = false;
            waitStatus = false;
        }
        GroupsByLanguage GroupsByLanguage {
            get {
                if(groupsByLanguage == null) {
                    groupsByLanguage = new GroupsByLanguage();
                }
                return groupsByLanguage;
            }
        }
        /// <summary>
        /// Runs an idle-driven state machine: build a report when something changed, keep polling
        /// while the manager waits or loads, then navigate once processing ends.
        /// </summary>
        void events_EditorIdle(EditorIdleEventArgs ea) {
            if(!IsShowing)
                return;
            // Ticks shorter than 200 ms of idle time are skipped, so typing does not trigger a
            // rebuild.
            if(ea.MillisecondsIdle < _MinMillisecondsIdle)
                return;
            TextView textView = CodeRush.TextViews.Active;
            if(!CodeRush.Editor.HasFocus) {
                // When focus has left the editor and the active view is gone or different, the
                // default page is shown once; wasDefaultPage stops it being rebuilt on every later
                // tick.
                if(textView == null || _LastTextView != textView) {
                    if(wasDefaultPage)
                        return;
                    FilesManager.Manager.CreateDefaultReport(trainingView.Browser);
                    ResetCondition();
                    wasDefaultPage = true;
                    return;
                }
            }
            // NeedProcess also updates wasSelection, so it is called only once per tick.
            bool isNeedProcess = NeedProcess();
            if(isNeedProcess || waitStatus) {
                if(isNeedProcess) {
                    FilesManager.Manager.CreateTemplatesReport(GroupsByLanguage, false);
                    SetState();
                }
                // While the manager reports WaitStatus, later ticks re-enter this branch without a
                // new change; when waiting ends, its loading state is captured.
                waitStatus = FilesManager.Manager.WaitStatus;
                if(!waitStatus) {
                    wasLoading = FilesManager.Manager.IsLoading;
                    _WasInProcessing = true;
                }
            }
            else if(wasLoading) {
                // Repeats the build with true while the manager was loading, until IsLoading turns
                // false.
                FilesManager.Manager.CreateTemplatesReport(GroupsByLanguage, true);
                if(!FilesManager.Manager.IsLoading) {
                    _WasInProcessing = true;
                    wasLoading = false;
                }
            }
            // Navigation waits until the manager has left InProcessing, and it clears
            // wasDefaultPage so the default page can be shown again later.
            if(_WasInProcessing && !FilesManager.Manager.InProcessing) {
                FilesManager.Manager.NavigateToReport(trainingView.Browser);
                _WasInProcessing = false;
                wasDefaultPage = false;
            }
        }
        void events_TextChanged(TextChangedEventArgs ea) {
            _RecentlyChangedLineText = true;
        }
        /// <summary>
        /// Checks in order: selection appearing or vanishing, no active view, a new view, no
        /// baseline, no caret, a text edit, and finally caret movement. For example, the same view
        /// and caret with no edit returns false.
        /// </summary>
        bool NeedProcess() {
            bool hasSelection = ReportArgs.ActiveTextViewHasSelection;
            if(!hasSelection && wasSelection) {
                wasSelection = false;
                return true;
            }
            if(hasSelection && !wasSelection) {
                wasSelection = true;
                return true;
            }
            // Keeps wasSelection in step even when the selection state has not toggled.
            wasSelection = hasSelection;
            TextView textView = CodeRush.TextViews.Active;
            if(textView == null)
                return false;
            if(_LastTextView != textView)
                return true;
            if(_LastPosition == null)
                return true;
            if(_ActivePosition == null)
                return false;
            // A text edit forces a rebuild even if the caret has not moved.
            if(_RecentlyChangedLineText) {
                return true;
            }
            if(_LastPosition.Equals(_ActivePosition))
                return false;
            return true;
        }
        void events_CaretMoved(CaretMovedEventArgs ea) {
            _ActivePosition = ea.NewPosition;
        }
        void events_BeginShutdown() {
            FilesManager.Manager.RemoveFiles();
        }
        #endregion
        #region group events
        void OpenTrainingWindowOptions(object sender, ItemClickEventArgs e) {
            CodeRush.Options.Show(typeof(CR_TrainingWindow.OptTrainingWindow));
        }
        #endregion
        #region zoom tool bar

        /// <summary>
        /// A positive custom value takes precedence and is clamped to 50..400, so 30 becomes 50 and
        /// 500 becomes 400. Otherwise the fixed value is used, with 0 or less treated as 100.
        /// </summary>
        void ReadZoomSettings() {
            Settings.ReadSettings();
            int editZoomValue = Settings.EditZoomValue;
            if(editZoomValue > 0) {
                if(editZoomValue < _MinZoom)
                    editZoomValue = _MinZoom;
                else if(editZoomValue > _MaxZoom)
                    editZoomValue = _MaxZoom;
                ZoomEdit.EditValue = editZoomValue;
                return;
            }
            int fixedZoomValue = Settings.FixedZoomValue;
            if(fixedZoomValue <= 0)
                fixedZoomValue = 100;
            ValueCheckedItem item = null;
            // Keeps the last preset whose Value matches; a value with no preset, such as 90, falls
            // back to Zoom100.
            foreach(BarItem barItem in BarManager.Items) {
                ValueCheckedItem localItem = barItem as ValueCheckedItem;
                if(localItem != null && localItem.Value == fixedZoomValue)
                    item = localItem;
            }
            if(item == null)
                item = Zoom100;
            item.Checked = true;
        }
        /// <summary>
        /// Parses the custom entry: null or an unconvertible value gives 100, and other values are
        /// clamped to 50..400, so 700 is shown as "400%".
        /// </summary>
        void ZoomEdit_EditValueChanged(object sender, EventArgs e) {
            int value;
            string zoom;
            try {
                object obj = ZoomEdit.EditValue;
                if(obj == null)
                    value = 100;
                else {
                    value = Convert.ToInt32(obj);
                    if(value < _MinZoom)
                        value = _MinZoom;
                    else if(value > _MaxZoom)
                        value = _MaxZoom;
                }
            }
            catch {
                value = 100;
            }
            Zoom100.UnToggleAllItems();
            ZoomEdit.Checked = true;
            // Marking the fixed value as -1 records that the custom value is the active source.
            Settings.FixedZoomValue = _NoneZoom;
            Settings.EditZoomValue = value;
            zoom = string.Format("{0}%", value);
            ZoomEdit.SetEditValue(zoom);
            SetCaption(value);
            Settings.WriteSettings();
            FilesManager.Manager.RefreshBrowser(trainingView.Browser);
        }
        void SetCaption(int value) {
            Zoom.Caption = string.Format("Zoom ({0}%)", value);
        }
        /// <summary>
        /// Applies a preset and sets the custom value to -1, so ReadZoomSettings takes the preset
        /// path on the next load.
        /// </summary>
        void ZoomValueChanged(object sender, ItemClickEventArgs e) {
            ZoomEdit.Checked = false;
            ValueCheckedItem item = sender as ValueCheckedItem;
            // Handler calls whose sender is not a ValueCheckedItem are ignored.
            if(item == null)
                return;
            int value = item.Value;
            SetCaption(value);
            Settings.FixedZoomValue = value;
            ZoomEdit.SetEditValue(null);
            Settings.EditZoomValue = _NoneZoom;
            Settings.WriteSettings();
            FilesManager.Manager.RefreshBrowser(trainingView.Browser);
        }
        #endregion
        #region add comment in close window
        /// <summary>
        /// Restore html pages after close window. On opened window no problem.
        /// </summary>
        void TrainingWindow_WindowClose(object sender, EventArgs e) {
            // Resets templates and the report, shows the default page and clears state, so
            // reopening the window starts from a fresh report.
            CodeRush.Templates.ResetPartialTemplates();
            FilesManager.Manager.ResetReport();
            FilesManager.Manager.CreateDefaultReport(trainingView.Browser);
            ResetCondition();
        }
        #endregion
        /// <summary>
        /// InitializeComponent has to run first, because it creates trainingView and the bar items
        /// that the next two calls use.
        /// </summary>
        public TrainingWindow() {
            InitializeComponent();
            trainingView.CreateManager();
            ReadZoomSettings();
        }
        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Designer layout: wires editor events to their handlers and builds a top bar with an
        /// Options button and a Zoom submenu. The submenu holds seven presets sharing GroupIndex 1
        /// and a custom edit limited to three characters.
        /// </summary>
        void InitializeComponent() {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrainingWindow));
            events = new ZenmeRixEvents(components);
            trainingView = new TrainingView();
            BarManager = new BarManager(components);
            ButtonsBar = new Bar();
            OptionsButton = new BarButtonItem();
            Zoom = new BarSubItem();
            Zoom400 = new ValueCheckedItem();
            Zoom200 = new ValueCheckedItem();
            Zoom150 = new ValueCheckedItem();
            Zoom125 = new ValueCheckedItem();
            Zoom100 = new ValueCheckedItem();
            Zoom75 = new ValueCheckedItem();
            Zoom50 = new ValueCheckedItem();
            ZoomEdit = new BarEditItem();
            riCustomTextEdit = new RepositoryItemTextEdit();
            barDockControlTop = new BarDockControl();
            barDockControlBottom = new BarDockControl();
            barDockControlLeft = new BarDockControl();
            barDockControlRight = new BarDockControl();
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(events)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(BarManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(riCustomTextEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            SuspendLayout();
            // 
            // events
            // 
            events.AfterClosingSolution += events_AfterClosingSolution;
            events.BeginShutdown += events_BeginShutdown;
            events.OptionsChanged += events_OptionsChanged;
            events.EditorIdle += events_EditorIdle;
            events.TextChanged += events_TextChanged;
            events.CaretMoved += events_CaretMoved;
            // 
            // trainingView
            // 
            trainingView.AutoScroll = true;
            trainingView.BackColor = SystemColors.Control;
            trainingView.Dock = DockStyle.Fill;
            trainingView.Location = new Point(0, 24);
            trainingView.Margin = new Padding(2, 2, 2, 2);
            trainingView.Name = "trainingView";
            trainingView.Size = new Size(475, 307);
            trainingView.TabIndex = 0;
            // 
            // BarManager
            // 
            BarManager.AllowCustomization = false;
            BarManager.AllowMoveBarOnToolbar = false;
            BarManager.AllowQuickCustomization = false;
            BarManager.AllowShowToolbarsPopup = false;
            BarManager.Bars.AddRange(new Bar[] { ButtonsBar });
            BarManager.DockControls.Add(barDockControlTop);
            BarManager.DockControls.Add(barDockControlBottom);
            BarManager.DockControls.Add(barDockControlLeft);
            BarManager.DockControls.Add(barDockControlRight);
            BarManager.Form = this;
            BarManager.Images = Images16x16;
            BarManager.Items.AddRange(new BarItem[] { OptionsButton, Zoom, Zoom400, Zoom200, Zoom150, Zoom125, Zoom100, Zoom75, Zoom50, ZoomEdit });
            BarManager.MainMenu = ButtonsBar;
            BarManager.MaxItemId = 34;
            BarManager.RepositoryItems.AddRange(new RepositoryItem[] { riCustomTextEdit });
            // 
            // ButtonsBar
            // 
            ButtonsBar.BarName = "MenuBar";
            ButtonsBar.CanDockStyle = BarCanDockStyle.Top;
            ButtonsBar.DockCol = 0;
            ButtonsBar.DockRow = 0;
            ButtonsBar.DockStyle = BarDockStyle.Top;
            ButtonsBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                new LinkPersistInfo(BarLinkUserDefines.PaintStyle, OptionsButton, "", true, true, true, 0, null, BarItemPaintStyle.Standard),
                new LinkPersistInfo(Zoom)});
            ButtonsBar.OptionsBar.DrawDragBorder = false;
            ButtonsBar.OptionsBar.UseWholeRow = true;
            ButtonsBar.Text = "MenuBar";
            // 
            // OptionsButton
            // 
            OptionsButton.Hint = "Options";
            OptionsButton.Id = 1;
            OptionsButton.ImageIndex = 149;
            OptionsButton.Name = "OptionsButton";
            OptionsButton.ItemClick += OpenTrainingWindowOptions;
            // 
            // Zoom
            // 
            Zoom.Caption = "Zoom";
            Zoom.Hint = "Zoom";
            Zoom.Id = 3;
            Zoom.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
                new LinkPersistInfo(Zoom400),
                new LinkPersistInfo(Zoom200),
                new LinkPersistInfo(Zoom150),
                new LinkPersistInfo(Zoom125),
                new LinkPersistInfo(Zoom100),
                new LinkPersistInfo(Zoom75),
                new LinkPersistInfo(Zoom50),
                new LinkPersistInfo(ZoomEdit)});
            Zoom.Name = "Zoom";
            // 
            // Zoom400
            // 
            Zoom400.Caption = "400%";
            Zoom400.GroupIndex = 1;
            Zoom400.Id = 4;
            Zoom400.Name = "Zoom400";
            Zoom400.Value = 400;
            Zoom400.CheckedChanged += ZoomValueChanged;
            // 
            // Zoom200
            // 
            Zoom200.Caption = "200%";
            Zoom200.GroupIndex = 1;
            Zoom200.Id = 5;
            Zoom200.Name = "Zoom200";
            Zoom200.Value = 200;
            Zoom200.CheckedChanged += ZoomValueChanged;
            // 
            // Zoom150
            // 
            Zoom150.Caption = "150%";
            Zoom150.GroupIndex = 1;
            Zoom150.Id = 6;
            Zoom150.Name = "Zoom150";
            Zoom150.Value = 150;
            Zoom150.CheckedChanged += ZoomValueChanged;
            // 
            // Zoom125
            // 
            Zoom125.Caption = "125%";
            Zoom125.GroupIndex = 1;
            Zoom125.Id = 7;
            Zoom125.Name = "Zoom125";
            Zoom125.Value = 125;
            Zoom125.CheckedChanged += ZoomValueChanged;
            // 
            // Zoom100
            // 
            Zoom100.Caption = "100%";
            Zoom100.GroupIndex = 1;
            Zoom100.Id = 8;
            Zoom100.Name = "Zoom100";
            Zoom100.Value = 100;
            Zoom100.CheckedChanged += ZoomValueChanged;
            // 
            // Zoom75
            // 
            Zoom75.Caption = "75%";
            Zoom75.GroupIndex = 1;
            Zoom75.Id = 9;
            Zoom75.Name = "Zoom75";
            Zoom75.Value = 75;
            Zoom75.CheckedChanged += ZoomValueChanged;
            // 
            // Zoom50
            // 
            Zoom50.Caption = "50%";
            Zoom50.GroupIndex = 1;
            Zoom50.Id = 11;
            Zoom50.Name = "Zoom50";
            Zoom50.Value = 50;
            Zoom50.CheckedChanged += ZoomValueChanged;
            // 
            // ZoomEdit
            // 
            ZoomEdit.Caption = "Custom:";
            ZoomEdit.Edit = riCustomTextEdit;
            ZoomEdit.Id = 27;
            ZoomEdit.Name = "ZoomEdit";
            ZoomEdit.EditValueChanged += ZoomEdit_EditValueChanged;
            // 
            // riCustomTextEdit
            // 
            riCustomTextEdit.Appearance.BorderColor = Color.Black;
            riCustomTextEdit.Appearance.Options.UseBorderColor = true;
            riCustomTextEdit.DisplayFormat.FormatType = FormatType.Numeric;
            riCustomTextEdit.EditFormat.FormatType = FormatType.Numeric;
            riCustomTextEdit.MaxLength = 3;
            riCustomTextEdit.Name = "riCustomTextEdit";
            // 
            // barDockControlTop
            // 
            barDockControlTop.Appearance.BorderColor = Color.Black;
            barDockControlTop.Appearance.Options.UseBorderColor = true;
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Dock = DockStyle.Top;
            barDockControlTop.Location = new Point(0, 0);
            barDockControlTop.Size = new Size(475, 24);
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Dock = DockStyle.Bottom;
            barDockControlBottom.Location = new Point(0, 331);
            barDockControlBottom.Size = new Size(475, 0);
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Dock = DockStyle.Left;
            barDockControlLeft.Location = new Point(0, 24);
            barDockControlLeft.Size = new Size(0, 307);
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Dock = DockStyle.Right;
            barDockControlRight.Location = new Point(475, 24);
            barDockControlRight.Size = new Size(0, 307);
            // 
            // TrainingWindow
            // 
            Controls.Add(trainingView);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            ImageIndex = ((IntSerializedObject)(resources.GetObject("$this.ImageIndex")));
            Name = "TrainingWindow";
            Size = new Size(475, 331);
            WindowClose += TrainingWindow_WindowClose;
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(events)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(BarManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(riCustomTextEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Shows this tool window, addressed by its GUID.
        /// </summary>
        public static EnvDTE.Window ShowWindow() {
            return CodeRush.ToolWindows.Show(typeof(TrainingWindow).GUID);
        }
        /// <summary>
        /// Hides this tool window, addressed by its GUID.
        /// </summary>
        public static EnvDTE.Window HideWindow() {
            return CodeRush.ToolWindows.Hide(typeof(TrainingWindow).GUID);
        }

        #region member value
        /// <summary>
        /// Lower bound of the zoom clamp used by both ReadZoomSettings and the custom edit;
        /// _MaxZoom is the upper bound.
        /// </summary>
        const int _MinZoom = 50;
        const int _MaxZoom = 400;
        /// <summary>
        /// Stored in whichever zoom setting is not the active source.
        /// </summary>
        const int _NoneZoom = -1;
        bool _RecentlyChangedLineText;
        /// <summary>
        /// Minimum idle time, in milliseconds, before events_EditorIdle does any work.
        /// </summary>
        const int _MinMillisecondsIdle = 200;
        /// <summary>
        /// Caret position at the last report build, compared with _ActivePosition, which CaretMoved
        /// keeps current.
        /// </summary>
        CaretPosition _LastPosition;
        TextView _LastTextView;
        CaretPosition _ActivePosition;
        /// <summary>
        /// Set when a report build or load finishes, so the next check can navigate once processing
        /// ends.
        /// </summary>
        bool _WasInProcessing;
        bool wasLoading;
        bool wasSelection;
        bool waitStatus;
        GroupsByLanguage groupsByLanguage;
        /// <summary>
        /// True while the default page is shown for a missing or different view.
        /// </summary>
        bool wasDefaultPage;
        TrainingView trainingView;
        System.ComponentModel.IContainer components;
        ZenmeRixEvents events;
        BarManager BarManager;
        Bar ButtonsBar;
        BarDockControl barDockControlTop;
        BarDockControl barDockControlBottom;
        BarDockControl barDockControlLeft;
        BarDockControl barDockControlRight;
        BarButtonItem OptionsButton;
        BarSubItem Zoom;
        BarEditItem ZoomEdit;
        RepositoryItemTextEdit riCustomTextEdit;
        ValueCheckedItem Zoom50;
        ValueCheckedItem Zoom400;
        ValueCheckedItem Zoom200;
        ValueCheckedItem Zoom150;
        ValueCheckedItem Zoom125;
        ValueCheckedItem Zoom100;
        ValueCheckedItem Zoom75;
        #endregion
    }
}
