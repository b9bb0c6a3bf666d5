/*
 * Keeps a stack of navigation markers and a collection of named bookmarks for editor text
 * documents, and serves both through the marker-engine interface it registers during
 * initialization. Markers are pushed by Drop and DropSelection, or, during a text expansion,
 * recorded as numbered placeholders that DropExpandedMarkers turns into real markers once
 * expansion ends. Collect and Swap pop the top marker, restore its view position and play a beacon
 * animation; the collected event fires when that animation stops, or at once if no beacon starts.
 * Editor events keep markers in step with documents, and a one-second timer counts temporal
 * markers down. Static fields share the settings, bookmarks, expansion placeholders and the
 * running instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Parser;

namespace DX_MarkerEngine {
	public class MarkerEnginePlugIn : StandardPlugIn, IMarkerEngine {
		#region Constants
		/// <summary>
		/// Radius in pixels; both coordinates of _MarkerCollectPointF are set to it when the circle
		/// beacon starts.
		/// </summary>
		internal const int INT_MaxRadius = 75;
		/// <summary>
		/// Name format for positions stored during an expansion; marker index 2 gives
		/// "$Marker2Pos$", and DropExpandedMarkers reads positions back under the same names.
		/// </summary>
		const string STR_MARKER_POS = "$Marker{0}Pos$";
		const float FLT_LineHeightPercentageStart = 0.7f;
		#endregion
		#region Enums
		#endregion
		#region Structs
		#endregion
		#region Fields
		Color _MarkerCollectStartColor = Color.SlateBlue;
		/// <summary>
		/// Set from INT_MaxRadius each time the circle beacon starts.
		/// </summary>
		PointF _MarkerCollectPointF;
		/// <summary>
		/// Line height of the view a beacon was last started in, recorded by StartBeacon.
		/// </summary>
		int _TextViewLineHeight;
		/// <summary>
		/// Created lazily by the Settings property and cleared in FinalizePlugIn, so the next
		/// access reloads a fresh instance.
		/// </summary>
		static Settings _Settings;
		MarkerStack _Stack;
		/// <summary>
		/// Marker whose beacon is running; BeaconAnimationStopping raises the collected event for
		/// it and then clears it, which defers that event until the animation ends.
		/// </summary>
		IMarker _CollectingMarker;
		/// <summary>
		/// Set only by the collect action and consumed once by the MarkerCollected handler, so
		/// collects from other callers show no hint.
		/// </summary>
		ActionHint _PostFeedbackActionHint;

		/// <summary>
		/// One-based count of markers recorded during the current expansion; reset to zero in each
		/// BeforeExpand handler and incremented per placeholder.
		/// </summary>
		static int _MarkerIndex;
		static BookmarkCollection _BookmarksCollection;
		/// <summary>
		/// Index name of the bookmark last visited or toggled; null or empty makes next and
		/// previous navigation start again from the first bookmark.
		/// </summary>
		static string _CurrentBookmarkIndexName;
		#endregion
		#region Form Components
		private DevExpress.CodeRush.Core.TextCommand txtCmdMarker;
		private DevExpress.CodeRush.Core.Action actCollectMarker;
		private DevExpress.CodeRush.Core.TextCommand txtCmdHardMarker;
		private DevExpress.CodeRush.PlugInCore.LocatorBeacon bcnCircle;
		private DevExpress.CodeRush.PlugInCore.CornerBeacon bcnCorner;
		private System.Windows.Forms.Timer tmrCheckTemporalMarkers;
		private DevExpress.CodeRush.PlugInCore.ActionHint actHntCollectMarker;
		private DevExpress.CodeRush.Core.Action actClearMarkers;
		private DevExpress.CodeRush.Core.ColorSettingGroupProvider clsgMarkers;
		private DevExpress.CodeRush.Core.ColorSetting clrsStandard;
		private DevExpress.CodeRush.Core.ColorSetting clrsTransient;
		private DevExpress.CodeRush.Core.ColorSetting clrsSystem;
		private DevExpress.CodeRush.Core.ColorSetting clrsBookmark;
		private DevExpress.CodeRush.Core.ColorSetting clrsBeacon;
		private System.ComponentModel.IContainer components;
		#endregion
		public MarkerEnginePlugIn() {
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
			//
			// Required for CodeRush
			//
			LoadUserInterfaceText();
		}
		void LoadUserInterfaceText() {
			actHntCollectMarker.Text = DevExpress.ZenmeRix.Localization.Loc.GetString(567, "Collect Marker");
		}
		#region InitializePlugIn
		/// <summary>
		/// Marker count captured just before an expansion starts.
		/// </summary>
		static int _MarkerCount;
		/// <summary>
		/// Lets static members such as GetGdiMarkerColor reach the color settings of the running
		/// plug-in; null before initialization and after finalization.
		/// </summary>
		static MarkerEnginePlugIn _Instance;
		/// <summary>
		/// The instance is published before base initialization and engine registration, so static
		/// color lookups work as soon as the engine is visible.
		/// </summary>
		public override void InitializePlugIn() {
			_Instance = this;
			base.InitializePlugIn();
			EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(EventNexus_ZenmeRixLoaded);
			CodeRush.Interfaces.RegisterMarkerEngine(this);
			InitializeColorSettings();
		}
		/// <summary>
		/// Instance, settings and stack are released, but the bookmark collection and the
		/// placeholder list stay in their static fields.
		/// </summary>
		public override void FinalizePlugIn() {
			_Instance = null;
			_Settings = null;
			_Stack = null;
			EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(EventNexus_ZenmeRixLoaded);
			CodeRush.Interfaces.UnregisterMarkerEngine();
			base.FinalizePlugIn();
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required by the Microsoft Visual Designer.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			DevExpress.CodeRush.Core.Parameter parameter1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.IntegerParameterType());
			DevExpress.CodeRush.Core.Parameter parameter2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.IntegerParameterType());
			this.txtCmdMarker = new DevExpress.CodeRush.Core.TextCommand(this.components);
			this.txtCmdHardMarker = new DevExpress.CodeRush.Core.TextCommand(this.components);
			this.bcnCircle = new DevExpress.CodeRush.PlugInCore.LocatorBeacon(this.components);
			this.bcnCorner = new DevExpress.CodeRush.PlugInCore.CornerBeacon(this.components);
			this.tmrCheckTemporalMarkers = new System.Windows.Forms.Timer(this.components);
			this.actCollectMarker = new DevExpress.CodeRush.Core.Action(this.components);
			this.actHntCollectMarker = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			this.actClearMarkers = new DevExpress.CodeRush.Core.Action(this.components);
			this.clsgMarkers = new DevExpress.CodeRush.Core.ColorSettingGroupProvider(this.components);
			this.clrsStandard = new DevExpress.CodeRush.Core.ColorSetting();
			this.clrsTransient = new DevExpress.CodeRush.Core.ColorSetting();
			this.clrsSystem = new DevExpress.CodeRush.Core.ColorSetting();
			this.clrsBookmark = new DevExpress.CodeRush.Core.ColorSetting();
			this.clrsBeacon = new DevExpress.CodeRush.Core.ColorSetting();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdMarker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdHardMarker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bcnCircle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bcnCorner)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actCollectMarker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntCollectMarker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actClearMarkers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clsgMarkers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// txtCmdMarker
			// 
			this.txtCmdMarker.CommandName = "Marker";
			this.txtCmdMarker.Description = "Drops a soft transient marker. You can pass an optional integer parameter to spec" +
				"ify life in seconds.";
			parameter1.DefaultValue = 0;
			parameter1.Description = "The life of this marker (in seconds)";
			parameter1.Name = "lifeInSeconds";
			parameter1.Optional = true;
			this.txtCmdMarker.Parameters.Add(parameter1);
			this.txtCmdMarker.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdMarker_BeforeExpand);
			this.txtCmdMarker.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdMarker_AfterExpand);
			this.txtCmdMarker.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdMarker_Execute);
			// 
			// txtCmdHardMarker
			// 
			this.txtCmdHardMarker.CommandName = "HardMarker";
			this.txtCmdHardMarker.Description = "Drops a hard standard marker. You can pass an optional integer parameter to spec" +
				"ify life in seconds.";
			parameter2.DefaultValue = 0;
			parameter2.Description = "The life of this marker (in seconds)";
			parameter2.Name = "lifeInSeconds";
			parameter2.Optional = true;
			this.txtCmdHardMarker.Parameters.Add(parameter2);
			this.txtCmdHardMarker.BeforeExpand += new DevExpress.CodeRush.Core.BeforeTextExpansionEventHandler(this.txtCmdHardMarker_BeforeExpand);
			this.txtCmdHardMarker.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtCmdHardMarker_AfterExpand);
			this.txtCmdHardMarker.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdHardMarker_Execute);
			// 
			// bcnCircle
			// 
			this.bcnCircle.StepFactor = -1;
			this.bcnCircle.Starting += new DevExpress.CodeRush.PlugInCore.AnimationFrame.AnimationFrameEventHandler(this.bcnCircle_Starting);
			this.bcnCircle.Stopping += new DevExpress.CodeRush.PlugInCore.AnimationFrame.AnimationFrameEventHandler(this.BeaconAnimationStopping);
			// 
			// bcnCorner
			// 
			this.bcnCorner.StepFactor = -1;
			this.bcnCorner.Stopping += new DevExpress.CodeRush.PlugInCore.AnimationFrame.AnimationFrameEventHandler(this.BeaconAnimationStopping);
			// 
			// tmrCheckTemporalMarkers
			// 
			this.tmrCheckTemporalMarkers.Interval = 1000;
			this.tmrCheckTemporalMarkers.Tick += new System.EventHandler(this.tmrCheckTemporalMarkers_Tick);
			// 
			// actCollectMarker
			// 
			this.actCollectMarker.ActionName = "MarkerCollect";
			this.actCollectMarker.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(DevExpress.CodeRush.Menus.VsCommonBar.None));
			this.actCollectMarker.Description = "Collects the marker at the top of the stack";
			this.actCollectMarker.ImageBackColor = System.Drawing.Color.Empty;
			this.actCollectMarker.ToolbarItem.ButtonIsPressed = false;
			this.actCollectMarker.ToolbarItem.Caption = null;
			this.actCollectMarker.ToolbarItem.Image = null;
			this.actCollectMarker.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCollectMarker_Execute);
			this.actCollectMarker.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actCollectMarker_CheckAvailability);
			// 
			// actHntCollectMarker
			// 
			this.actHntCollectMarker.Color = System.Drawing.Color.SlateBlue;
			this.actHntCollectMarker.DisplayLimit = 4;
			this.actHntCollectMarker.Feature = "Navigation";
			this.actHntCollectMarker.OptionsPath = null;
			this.actHntCollectMarker.ResetDisplayCountOnStartup = false;
			this.actHntCollectMarker.Text = "Collect Marker";
			// 
			// actClearMarkers
			// 
			this.actClearMarkers.ActionName = "MarkerClearAll";
			this.actClearMarkers.CommonMenu = ((DevExpress.CodeRush.Menus.VsCommonBar)(DevExpress.CodeRush.Menus.VsCommonBar.None));
			this.actClearMarkers.Description = "Clears all markers";
			this.actClearMarkers.ImageBackColor = System.Drawing.Color.Empty;
			this.actClearMarkers.ToolbarItem.ButtonIsPressed = false;
			this.actClearMarkers.ToolbarItem.Caption = null;
			this.actClearMarkers.ToolbarItem.Image = null;
			this.actClearMarkers.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actClearMarkers_Execute);
			this.actClearMarkers.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actClearMarkers_CheckAvailability);
			// 
			// clsgMarkers
			// 
			this.clsgMarkers.Items.AddRange(new DevExpress.CodeRush.Core.ColorSetting[] {
            this.clrsStandard,
            this.clrsTransient,
            this.clrsSystem,
            this.clrsBookmark,
            this.clrsBeacon});
			this.clsgMarkers.Name = "Markers";
			this.clsgMarkers.Changed += new System.EventHandler<DevExpress.CodeRush.Core.ColorSettingsChangedEventArgs>(this.clsgMarkers_Changed);
			this.clsgMarkers.CollectDefaults += new System.EventHandler<DevExpress.CodeRush.Core.CollectDefaultColorSettingsEventArgs>(this.clsgMarkers_CollectDefaults);
			// 
			// clrsStandard
			// 
			this.clrsStandard.DefaultBindingColorSetting = null;
			this.clrsStandard.DefaultBindingGroup = null;
			this.clrsStandard.DefaultColor = System.Drawing.Color.Empty;
			this.clrsStandard.Description = null;
			this.clrsStandard.DisplayName = "Standard";
			this.clrsStandard.HasFixedValue = false;
			this.clrsStandard.Name = "Standard";
			// 
			// clrsTransient
			// 
			this.clrsTransient.DefaultBindingColorSetting = null;
			this.clrsTransient.DefaultBindingGroup = null;
			this.clrsTransient.DefaultColor = System.Drawing.Color.Empty;
			this.clrsTransient.Description = null;
			this.clrsTransient.DisplayName = "Transient";
			this.clrsTransient.HasFixedValue = false;
			this.clrsTransient.Name = "Transient";
			// 
			// clrsSystem
			// 
			this.clrsSystem.DefaultBindingColorSetting = null;
			this.clrsSystem.DefaultBindingGroup = null;
			this.clrsSystem.DefaultColor = System.Drawing.Color.Empty;
			this.clrsSystem.Description = null;
			this.clrsSystem.DisplayName = "System";
			this.clrsSystem.HasFixedValue = false;
			this.clrsSystem.Name = "System";
			// 
			// clrsBookmark
			// 
			this.clrsBookmark.DefaultBindingColorSetting = null;
			this.clrsBookmark.DefaultBindingGroup = null;
			this.clrsBookmark.DefaultColor = System.Drawing.Color.Empty;
			this.clrsBookmark.Description = null;
			this.clrsBookmark.DisplayName = "Bookmark";
			this.clrsBookmark.HasFixedValue = false;
			this.clrsBookmark.Name = "Bookmark";
			// 
			// clrsBeacon
			// 
			this.clrsBeacon.DefaultBindingColorSetting = null;
			this.clrsBeacon.DefaultBindingGroup = null;
			this.clrsBeacon.DefaultColor = System.Drawing.Color.Empty;
			this.clrsBeacon.Description = null;
			this.clrsBeacon.DisplayName = "Beacon";
			this.clrsBeacon.HasFixedValue = false;
			this.clrsBeacon.Name = "Beacon";
			// 
			// MarkerEnginePlugIn
			// 
			this.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.MarkerEnginePlugIn_DocumentClosing);
			this.DocumentOpened += new DevExpress.CodeRush.Core.DocumentEventHandler(this.MarkerEnginePlugIn_DocumentOpened);
			this.TextDocumentActivated += new DevExpress.CodeRush.Core.TextDocumentEventHandler(this.MarkerEnginePlugIn_TextDocumentActivated);
			this.TextDocumentDeactivated += new DevExpress.CodeRush.Core.TextDocumentEventHandler(this.MarkerEnginePlugIn_TextDocumentDeactivated);
			this.BeginShutdown += new DevExpress.CodeRush.Core.DefaultHandler(this.MarkerEnginePlugIn_BeginShutdown);
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.MarkerEnginePlugIn_OptionsChanged);
			this.EditorScrolled += new DevExpress.CodeRush.Core.EditorScrolledEventHandler(this.MarkerEnginePlugIn_EditorScrolled);
			this.TextChanged += new DevExpress.CodeRush.Core.TextChangedEventHandler(this.MarkerEnginePlugIn_TextChanged);
			this.TextViewDeactivated += new DevExpress.CodeRush.Core.TextViewHandler(this.MarkerEnginePlugIn_TextViewDeactivated);
			this.MarkerDropped += new DevExpress.CodeRush.Core.MarkerEventHandler(this.MarkerEnginePlugIn_MarkerDropped);
			this.MarkerCollected += new DevExpress.CodeRush.Core.MarkerEventHandler(this.MarkerEnginePlugIn_MarkerCollected);
			((System.ComponentModel.ISupportInitialize)(this.txtCmdMarker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCmdHardMarker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bcnCircle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bcnCorner)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actCollectMarker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntCollectMarker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actClearMarkers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clsgMarkers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		/// <summary>
		/// Copies the platform's marker color constants into the color settings as their defaults.
		/// </summary>
		void InitializeColorSettings() {
			this.clrsStandard.DefaultColor = DevExpress.CodeRush.Core.Markers.Settings.CLR_MarkerStandardColor;
			this.clrsSystem.DefaultColor = DevExpress.CodeRush.Core.Markers.Settings.CLR_MarkerSystemColor;
			this.clrsTransient.DefaultColor = DevExpress.CodeRush.Core.Markers.Settings.CLR_MarkerTransientColor;
			this.clrsBookmark.DefaultColor = DevExpress.CodeRush.Core.Markers.Settings.CLR_BookmarkColor;
			this.clrsBeacon.DefaultColor = DevExpress.CodeRush.Core.Markers.Settings.CLR_BeaconColor;
		}

		/// <summary>
		/// Handled starts false so that, inside a code snippet field or with an empty stack, the
		/// shortcut is left to the IDE. The action hint is stored before Collect so the
		/// MarkerCollected handler can point it at the caret after the jump.
		/// </summary>
		private void actCollectMarker_Execute(ExecuteEventArgs ea) {
			ea.Handled = false;
			if (CodeRush.Caret.InCodeSnippetField()) {
				CodeRush.Key.SendShortcutToIDE = true;
				return;
			}
			if (Count == 0)
				return;
			_PostFeedbackActionHint = actHntCollectMarker;
			Collect();
			ea.Handled = true;
		}
		/// <summary>
		/// Unavailable while the expression visualizer context is active; otherwise available only
		/// when the stack holds markers.
		/// </summary>
		private void actCollectMarker_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			if (CodeRush.Context.Satisfied("System\\Expression Visualizer is Active") == DevExpress.CodeRush.Core.ContextResult.Satisfied) {
				ea.Available = false;
				return;
			}
			ea.Available = Count > 0;
			if (Count > 0) {
				// The feature UI is shown only when the marker to be collected is not hidden.
				IMarker top = Stack.Peek() as IMarker;
				actCollectMarker.UseFeatureUI = !top.Hidden;
			}
		}
		private void bcnCircle_Starting(AnimationFrame animationFrame) {
			_MarkerCollectPointF = new PointF(INT_MaxRadius, INT_MaxRadius);
		}
		/// <summary>
		/// Shared by both beacons; fires the deferred collected event only when a collect or
		/// bookmark jump set _CollectingMarker.
		/// </summary>
		private void BeaconAnimationStopping(AnimationFrame animationFrame) {
			if (_CollectingMarker == null)
				return;
			OnMarkerCollected(_CollectingMarker);
			_CollectingMarker = null;
		}

		private void MarkerEnginePlugIn_BeginShutdown() {
			tmrCheckTemporalMarkers.Stop();
		}
		/// <summary>
		/// Walks the stack from the end because RemoveMarker shifts later entries down. Bookmarks
		/// in the closing document are not removed but told the document is closing, so they can
		/// outlive it.
		/// </summary>
		private void MarkerEnginePlugIn_DocumentClosing(DocumentEventArgs ea) {
			TextDocument textDocument = ea.Document as TextDocument;
			if (textDocument == null)
				return;
			for (int i = Stack.Count - 1; i >= 0; i--)
				if (Stack[i].TextDocument == textDocument)
					RemoveMarker(i);
			foreach (Bookmark bookmark in Bookmarks)
				if (bookmark.TextDocument == textDocument)
					((IMarkerHelper)bookmark).TextDocumentClosing();
		}
		/// <summary>
		/// Rebinds markers and bookmarks that lost their document (TextDocument is null) when a
		/// file with the same full name opens again.
		/// </summary>
		private void MarkerEnginePlugIn_DocumentOpened(DocumentEventArgs ea) {
			TextDocument textDocument = ea.Document as TextDocument;
			if (textDocument == null)
				return;
			foreach (IMarker marker in Stack)
				if (marker.TextDocument == null && marker.FileName == textDocument.FullName)
					((IMarkerHelper)marker).TextDocumentOpening(textDocument);
			foreach (Bookmark bookmark in Bookmarks)
				if (bookmark.TextDocument == null && bookmark.FileName == textDocument.FullName)
					((IMarkerHelper)bookmark).TextDocumentOpening(textDocument);
		}
		/// <summary>
		/// Builds a range from the anchor to the marker point and returns its logical range; a null
		/// marker gives SourceRange.Empty.
		/// </summary>
		private SourceRange GetLogicalRange(ISelectionMarker selectionMarker) {
			if (selectionMarker == null)
				return SourceRange.Empty;
			SourceRange sourceRange = new SourceRange(selectionMarker.AnchorLine, selectionMarker.AnchorColumn, selectionMarker.Line, selectionMarker.Column);
			return sourceRange.LogicalRange;
		}
		private void MarkerEnginePlugIn_EditorScrolled(EditorScrolledEventArgs ea) {
			StopBeacon();
		}
		private void MarkerEnginePlugIn_MarkerCollected(MarkerEventArgs ea) {
			if (_PostFeedbackActionHint == null)
				return;
			_PostFeedbackActionHint.PointToCaret();
			_PostFeedbackActionHint = null;
		}
		private void MarkerEnginePlugIn_MarkerDropped(MarkerEventArgs ea) {
			StartTimerIfNecessary(CodeRush.Documents.ActiveTextDocument);
		}
		/// <summary>
		/// Any text change stops a running beacon. Changes made by an expansion are skipped, and
		/// changes made while formatting only redraw markers. Otherwise non-standard markers on
		/// edited lines are removed, while standard markers always survive edits.
		/// </summary>
		private void MarkerEnginePlugIn_TextChanged(TextChangedEventArgs ea) {
			StopBeacon();
			if (CodeRush.TextExpansions.IsExpanding)
				return;
			if (CodeRush.Documents.Formatting) {
				HandleTextChangesDuringFormat(ea);
				return;
			}
			IMarker[] markers = GetMarkers(ea.TextDocument);
			if (markers.Length == 0)
				return;
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null)
				return;
			SourcePoint textViewCaret = textView.Caret.SourcePoint;
			// Deletion pass: a marker is removed when its recent line or recent anchor line lies
			// in the deleted line range.
			if (!ea.Deletion.IsPoint) {
				int deletionTopLine = ea.Deletion.Start.Line;
				int deletionBottomLine = ea.Deletion.End.Line;
				if (ea.Deletion.End.Offset == 1)
					deletionBottomLine--;
				foreach (Marker marker in markers) {
					if (marker.Style != MarkerStyle.Standard && marker.RecentLine >= deletionTopLine && marker.RecentLine <= deletionBottomLine) {
						// A deletion within one line removes the marker only when the caret is on
						// the marker's line.
						if (textViewCaret.Line != marker.RecentLine && ea.Deletion.Start.Line == ea.Deletion.End.Line)
							continue;
						RemoveMarker(marker);
					}
					else if (marker.Style != MarkerStyle.Standard && marker.RecentAnchorLine >= deletionTopLine && marker.RecentAnchorLine <= deletionBottomLine) {
						if (textViewCaret.Line != marker.RecentAnchorLine && ea.Deletion.Start.Line == ea.Deletion.End.Line)
							continue;
						RemoveMarker(marker);
					}
				}
			}
			// Insertion pass: same line-range rule, checked against the marker's current line.
			if (!ea.Insertion.IsPoint) {
				int insertionTopLine = ea.Insertion.Start.Line;
				int insertionBottomLine = ea.Insertion.End.Line;
				if (ea.Insertion.End.Offset == 1)
					insertionBottomLine--;
				foreach (Marker marker in markers)
					if (marker.Style != MarkerStyle.Standard && marker.Line >= insertionTopLine && marker.Line <= insertionBottomLine) {
						if (textViewCaret.Line != marker.Line && ea.Insertion.Start.Line == ea.Insertion.End.Line)
							continue;
						RemoveMarker(marker);
					}
			}
		}
		private void MarkerEnginePlugIn_TextDocumentActivated(TextDocumentEventArgs ea) {
			StartTimerIfNecessary(ea.TextDocument);
		}
		private void MarkerEnginePlugIn_TextDocumentDeactivated(TextDocumentEventArgs ea) {
			tmrCheckTemporalMarkers.Stop();
		}
		private void MarkerEnginePlugIn_TextViewDeactivated(TextViewEventArgs ea) {
			StopBeacon();
		}
		/// <summary>
		/// The timer is stopped first and re-enabled only when some marker is still counting, so
		/// ticks end once none remain. A marker reporting 2 seconds is decremented to 1, then 0,
		/// and removed on the third tick.
		/// </summary>
		private void tmrCheckTemporalMarkers_Tick(object sender, System.EventArgs e) {
			tmrCheckTemporalMarkers.Stop();
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument == null)
				return;
			IMarker[] markers = GetMarkers(textDocument);
			if (markers.Length == 0)
				return;
			bool deletedMarker = false;
			bool StillCountingDown = false;
			foreach (IMarker marker in markers) {
				if (marker.Temporal && marker.SecondsRemaining <= 0) {
					deletedMarker = true;
					RemoveMarker(marker);
				}
				else {
					StillCountingDown = true;
					marker.SecondsRemaining--;
				}
			}
			if (deletedMarker) {
				// Views are redrawn once after all removals, not once per marker.
				textDocument.RefreshViews();
			}
			if (StillCountingDown) // if markers are still counting down, resume the checks
				tmrCheckTemporalMarkers.Enabled = true;
		}
		private void txtCmdHardMarker_Execute(ExecuteTextCommandEventArgs ea) {
			DropMarkerDuringExpansion(txtCmdHardMarker, MarkerStyle.Standard, ea);
		}
		private void txtCmdMarker_AfterExpand(AfterTextExpansionEventArgs ea) {
			DropExpandedMarkers(ea);
			StartTimerIfNecessary(ea.TextDocument);
		}
		/// <summary>
		/// Resets the per-expansion index and placeholders before the Execute handlers of the
		/// expansion run.
		/// </summary>
		private void txtCmdMarker_BeforeExpand(BeforeTextExpansionEventArgs ea) {
			_MarkerCount = Count;
			_MarkerIndex = 0;
			_MarkerPlaceholders.Clear();
		}
		private void txtCmdMarker_Execute(ExecuteTextCommandEventArgs ea) {
			DropMarkerDuringExpansion(txtCmdMarker, MarkerStyle.Transient, ea);
		}

		/// <summary>
		/// Bookmarks are created here if no earlier access to the Bookmarks property already built
		/// them.
		/// </summary>
		private void EventNexus_ZenmeRixLoaded(ZenmeRixLoadedEventArgs ea) {
			// Initialize here so there is a pause between bookmarks becoming
			// repository-aware to let things gel.
			if (_BookmarksCollection == null)
				_BookmarksCollection = new BookmarkCollection(true);
		}

		/// <summary>
		/// Runs once per marker command in an expanding template; the first command gets index 1,
		/// the second index 2. The position is stored under a numbered name so the expansion keeps
		/// it current while text is inserted. The lifespan comes from the optional lifeInSeconds
		/// parameter and is 0 otherwise.
		/// </summary>
		public static void DropMarkerDuringExpansion(TextCommand textCommand, MarkerStyle markerStyle, ExecuteTextCommandEventArgs ea) {
			if (_MarkerPlaceholders == null)
				return;
			_MarkerIndex++;
			ea.StorePosition(string.Format(STR_MARKER_POS, _MarkerIndex), true);
			int lifespan = 0;
			if (textCommand != null && textCommand.Parameters != null && textCommand.Parameters.Contains("lifeInSeconds"))
				lifespan = textCommand.Parameters["lifeInSeconds"].ValueAsInt;
			MarkerPlaceholder markerPlaceholder = new MarkerPlaceholder(_MarkerIndex, ea.TextDocument, ea.InsertionPoint.Line, ea.InsertionPoint.Offset, lifespan, markerStyle, false, CodeRush.TextViews.SavePosition(ea.TextView));
			_MarkerPlaceholders.Add(markerPlaceholder);
		}

		/// <summary>
		/// Throws for a null marker; returns gray while the plug-in instance or its colour settings
		/// are gone, Empty for member markers, and gray for any style not listed.
		/// </summary>
		public static Color GetGdiMarkerColor(IMarker marker) {
			if (marker == null)
				throw new ArgumentNullException("marker");
			if (_Instance == null
				|| _Instance.clrsStandard == null || _Instance.clrsTransient == null
				|| _Instance.clrsSystem == null || _Instance.clrsBeacon == null)
				{
				// Called when the Visual Studio is in the middle of its shutdown.
				return Color.Gray;
			}
			switch (marker.Style) {
				case MarkerStyle.Standard:
					return _Instance.clrsStandard.Color;
				case MarkerStyle.Transient:
					return _Instance.clrsTransient.Color;
				case MarkerStyle.System:
					return _Instance.clrsSystem.Color;
				case MarkerStyle.Member:
					return Color.Empty;
				case MarkerStyle.Bookmark:
					return _Instance.clrsBookmark.Color;
			}
			return Color.Gray;
		}

		/// <summary>
		/// Lazily creates the shared settings object on first access.
		/// </summary>
		public static Settings Settings {
			get {
				if (_Settings == null)
					_Settings = new Settings();
				return _Settings;
			}
		}
		#region Private Implementation

		#region Properties
		/// <summary>
		/// Lazily created so the stack exists even before anything has been dropped, and again
		/// after FinalizePlugIn cleared it.
		/// </summary>
		MarkerStack Stack {
			get {
				if (_Stack == null)
					_Stack = new MarkerStack();
				return _Stack;
			}
		}
		BookmarkCollection Bookmarks {
			get {
				if (_BookmarksCollection == null)
					_BookmarksCollection = new BookmarkCollection(true);
				return _BookmarksCollection;
			}
		}
		#endregion
		#region Methods

		/// <summary>
		/// Raises the platform event and records feature use.
		/// </summary>
		void OnMarkerCollected(IMarker marker) {
			EventNexus.OnMarkerCollected(new MarkerEventArgs(marker));
			EventNexus.OnFeatureInvoked("Navigation", "Collect Marker");
		}
		void OnMarkerDropped(IMarker marker) {
			EventNexus.OnMarkerDropped(new MarkerEventArgs(marker));
			EventNexus.OnFeatureInvoked("Navigation", "Drop Marker");
		}
		/// <summary>
		/// Formatting can move text on inserted lines, so markers in the inclusive range from the
		/// insertion's top line to its bottom line get their adornments rebuilt and any virtual
		/// spaces reset; point insertions are ignored.
		/// </summary>
		void HandleTextChangesDuringFormat(TextChangedEventArgs ea) {
			if (ea.Insertion.IsPoint)
				return;
			IMarker[] markers = GetMarkers(ea.TextDocument);
			if (markers.Length == 0)
				return;
			foreach (Marker marker in markers) {
				int markerLine = marker.Line;
				if (markerLine < ea.Insertion.Top.Line)
					continue;
				if (markerLine > ea.Insertion.Bottom.Line)
					continue;
				marker.RemoveAdornment();
				marker.AddAdornment();
				if (marker.VirtualSpaces != 0)
					marker.ResetVirtualSpaces();
			}
		}
		/// <summary>
		/// Non-null markers are cleaned up even when no longer on the stack; removal from the stack
		/// happens only if it is there.
		/// </summary>
		void RemoveMarker(IMarker marker) {
			if (marker == null)
				return;
			Marker realMarker = marker as Marker;
			if (realMarker != null)
				realMarker.CleanUp();
			if (Stack.Contains(marker))
				Stack.Remove(marker);
		}
		void RemoveMarker(int index) {
			IMarker marker = Stack[index];
			RemoveMarker(marker);
		}
		/// <summary>
		/// Never returns null: an empty array for a null document or no matches, otherwise that
		/// document's markers sorted by line and column.
		/// </summary>
		IMarker[] GetMarkers(TextDocument document) {
			IMarker[] result = new IMarker[0];
			if (document == null)
				return result;
			ArrayList foundMarkers = new ArrayList();
			for (int i = 0; i < Stack.Count; i++) {
				IMarker marker = Stack[i];
				if (marker.TextDocument == document)
					foundMarkers.Add(marker);
			}
			if (foundMarkers.Count == 0)
				return result;
			foundMarkers.Sort(new MarkerCompareByLineAndColumn());
			result = new IMarker[foundMarkers.Count];
			foundMarkers.CopyTo(result);
			return result;
		}
		/// <summary>
		/// Starts the countdown timer when the document holds at least one temporal marker.
		/// </summary>
		void StartTimerIfNecessary(TextDocument document) {
			IMarker[] markers = GetMarkers(document);
			foreach (IMarker marker in markers)
				if (marker.Temporal) {
					tmrCheckTemporalMarkers.Start();
					return;
				}
		}
		/// <summary>
		/// Returns false when no beacon plays (no view, no marker, a member marker, or beacons
		/// disabled), and callers then raise the collected event themselves. A marker with a
		/// selection gets a corner beacon spanning the selection from top to bottom; otherwise a
		/// circle appears at the marker.
		/// </summary>
		bool StartBeacon(TextView textView, IMarker marker) {
			if (textView == null)
				return false;
			if (marker == null)
				return false;
			// Has selection?
			bool hasSelection = false;
			ISelectionMarker selectionMarker = null;
			if (marker is ISelectionMarker) {
				selectionMarker = marker as ISelectionMarker;
				hasSelection = selectionMarker.HasSelection;
			}
			// Bail out if collecting a member marker.
			if (marker.Style == MarkerStyle.Member)
				return false;
			// Beacons totally disabled?
			if (!Settings.BeaconsEnabled)
				return false;
			// Setup beacon colors.
			SetBeaconColor(marker);
			_TextViewLineHeight = textView.LineHeight;
			if (hasSelection) {
				SourceRange sourceRange = new SourceRange(selectionMarker.AnchorLine, selectionMarker.AnchorColumn, selectionMarker.Line, selectionMarker.Column);
				SourcePoint rangeTop = sourceRange.Top;
				SourcePoint rangeBottom = sourceRange.Bottom;
				bcnCorner.Start(textView, rangeTop, rangeBottom, 26);
			}
			else
				bcnCircle.Start(textView, marker.Line, marker.Column);
			return true;
		}
		/// <summary>
		/// Both beacons take the marker's colour when the setting asks for it and a marker is
		/// given, otherwise the beacon colour setting; duration always comes from settings.
		/// </summary>
		void SetBeaconColor(IMarker marker) {
			if (Settings.BeaconColorMatchesMarker && marker != null) {
				bcnCircle.Color = DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(GetGdiMarkerColor(marker));
				bcnCorner.Color = DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(GetGdiMarkerColor(marker));
			}
			else {
				bcnCircle.Color = DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(clrsBeacon.Color);
				bcnCorner.Color = DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(clrsBeacon.Color);
			}
			bcnCircle.Duration = Settings.BeaconDuration;
			bcnCorner.Duration = Settings.BeaconDuration;
		}
		void StopBeacon() {
			bcnCircle.Stop();
			bcnCorner.Stop();
		}
		void SetFirstBookmark() {
			if (Bookmarks.Count == 0)
				return;
			GotoBookmark(Bookmarks[0]);
		}
		/// <summary>
		/// Treats bookmarks as equal when file name, line, offset, style, column and hidden flag
		/// all match; anchors are not compared.
		/// </summary>
		bool IsMarkersEqual(IMarker oldMarker, IMarker newMarker) {
			if (oldMarker.FileName != newMarker.FileName)
				return false;
			if (oldMarker.Line != newMarker.Line)
				return false;
			if (oldMarker.Offset != newMarker.Offset)
				return false;
			if (oldMarker.Style != newMarker.Style)
				return false;
			if (oldMarker.Column != newMarker.Column)
				return false;
			if (oldMarker.Hidden != newMarker.Hidden)
				return false;
			return true;
		}
		/// <summary>
		/// Pushes current settings to every bookmark and every marker on the stack.
		/// </summary>
		void OnSettingsChanged() {
			foreach (Bookmark bookmark in Bookmarks) 
				bookmark.OnSettingsChanged(Settings);
			foreach (Marker marker in Stack)
				marker.OnSettingsChanged(Settings);
		}
		#endregion

		#endregion

		#region IMarkerEngine methods and properties
		/// <summary>
		/// The collection members below forward to the marker stack.
		/// </summary>
		public int Count { get { return Stack.Count; } }
		public IMarker Top { get { return Stack.IsEmpty ? null : Stack.Peek() as IMarker; } }
		public IMarker this[int index] {
			get {
				return null;
			}
		}
		public void CopyTo(Array array, int index) {
			((ICollection)Stack).CopyTo(array, index);
		}
		public bool IsSynchronized { get { return ((ICollection)Stack).IsSynchronized; } }
		public object SyncRoot { get { return ((ICollection)Stack).SyncRoot; } }
		public IEnumerator GetEnumerator() { return Stack.GetEnumerator(); }

		// Marker Methods

		public IMarker Collect() {
			// Collect pops the top marker, restores its view and starts a beacon. When a beacon
			// runs, the collected event waits for BeaconAnimationStopping; otherwise it fires
			// here. Member markers are not invalidated. The saved view position is cleaned up
			// after the jump.
			if (Count == 0)
				return null;
			IMarker marker = Stack.Pop();
			TextView textView = marker.RestorePosition();
			if (marker.Style != MarkerStyle.Member)
				marker.Invalidate();
			_CollectingMarker = marker;
			if (StartBeacon(textView, marker) == false) {
				OnMarkerCollected(marker);
				_CollectingMarker = null;
			}
			Marker cleanUpMarker = marker as Marker;
			if (cleanUpMarker != null)
				cleanUpMarker.CleanUpViewPosition();
			return marker;
		}
		/// <summary>
		/// Matches on a case-insensitive file name, line and offset, so dropping at the top
		/// marker's spot is not pushed twice.
		/// </summary>
		bool IsMarkerOnTop(MarkerStack stack, IMarker marker) {
			if (stack == null)
				return false;
			if (stack.IsEmpty)
				return false;
			IMarker top = stack.Peek();
			if (top == null)
				return false;
			return (string.Compare(top.FileName, marker.FileName, true) == 0
				&& top.Line == marker.Line
				&& top.Offset == marker.Offset);
		}
		/// <summary>
		/// Selection version also compares anchor line and offset; a top that is not a selection
		/// marker never matches.
		/// </summary>
		bool IsMarkerOnTop(MarkerStack stack, ISelectionMarker marker) {
			if (stack == null)
				return false;
			if (stack.IsEmpty)
				return false;
			ISelectionMarker top = stack.Peek() as ISelectionMarker;
			if (top == null)
				return false;
			return (string.Compare(top.FileName, marker.FileName, true) == 0
				&& top.Line == marker.Line
				&& top.Offset == marker.Offset
				&& top.AnchorLine == marker.AnchorLine
				&& top.AnchorOffset == marker.AnchorOffset);
		}
		/// <summary>
		/// Returns null for no document or disabled markers, and returns the existing top for a
		/// duplicate instead of pushing. Only when undoable is set does an undo unit record the
		/// push.
		/// </summary>
		public IMarker Drop(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden, bool undoable) {
			if (document == null)
				return null;
			if (!Settings.MarkersEnabled)
				return null;
			IMarker dropped = new Marker(document, line, column, style, lifeSpan, hidden);
			if (IsMarkerOnTop(Stack, dropped))
				return Stack.Peek();
			Stack.Push(dropped);
			if (undoable)
				CodeRush.UndoStack.Add(new MarkerUndoUnit(_Stack, dropped));
			if (dropped.Style != MarkerStyle.Member)
				dropped.Invalidate();
			OnMarkerDropped(dropped);
			return dropped;
		}
		/// <summary>
		/// Same as Drop for a marker with an anchor; the range from anchor to point is the
		/// selection restored on collect.
		/// </summary>
		public ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden, bool undoable) {
			if (document == null)
				return null;
			if (!Settings.MarkersEnabled)
				return null;
			ISelectionMarker dropped = new Marker(document, line, column, anchorLine, anchorColumn, style, lifeSpan, hidden);
			if (IsMarkerOnTop(Stack, dropped))
				return Stack.Peek() as ISelectionMarker;
			Stack.Push(dropped);
			if (dropped.Style != MarkerStyle.Member)
				dropped.Invalidate();
			if (undoable)
				CodeRush.UndoStack.Add(new MarkerUndoUnit(_Stack, dropped));
			OnMarkerDropped(dropped);
			return dropped;
		}
		public void Remove(IMarker marker) {
			RemoveMarker(marker);
		}
		/// <summary>
		/// Like Collect, but first calls the platform's parameterless DropSelection before the
		/// popped marker's position is restored, so that call sees the position before the jump.
		/// The view position is not cleaned up here.
		/// </summary>
		public IMarker Swap() {
			if (Stack.IsEmpty)
				return null;
			IMarker marker = Stack.Pop();
			CodeRush.Markers.DropSelection();
			TextView textView = marker.RestorePosition();
			if (marker.Style != MarkerStyle.Member)
				marker.Invalidate();
			_CollectingMarker = marker;
			if (StartBeacon(textView, marker) == false) {
				OnMarkerCollected(marker);
				_CollectingMarker = null;
			}
			return marker;
		}

		// Bookmark Methods

		public void AddBookmark(TextDocument document, int line, int column) {
			// Picks the lowest unused numeric name starting at 1; with bookmarks "1", "2" and "4"
			// the new one is "3".
			int index = 1;
			while (Bookmarks[index.ToString()] != null)
				index++;
			
			string indexName = index.ToString();

			ToggleBookmark(indexName, document, line, column);
		}
		/// <summary>
		/// An existing bookmark with this name is removed first. If the new bookmark sits exactly
		/// where that one was, it acts as a toggle and nothing is added. Any other bookmark at the
		/// same spot is removed instead of adding one.
		/// </summary>
		public void ToggleBookmark(string indexName, TextDocument document, int line, int column) {
			if (string.IsNullOrEmpty(indexName))
				return;

			if (!Settings.BookmarksEnabled)
				return;
			Bookmark lastBookmark = Bookmarks[indexName];
			if (lastBookmark != null) {
				RemoveBookmark(lastBookmark, false, false);
				if (_CurrentBookmarkIndexName == lastBookmark.IndexName)
					_CurrentBookmarkIndexName = string.Empty;
			}
			Bookmark newBookmark = null;
			// The anchor is taken from the active view's selection, not from the line and column
			// passed in.
			TextViewSelection selection = document.ActiveView.Selection;
			if (selection != null && selection.Exists)
				newBookmark = new Bookmark(indexName, document, new SourcePoint(line, column), selection.AnchorSourcePoint);
			else
				newBookmark = new Bookmark(indexName, document, line, column);
			if (lastBookmark != null && IsMarkersEqual(lastBookmark, newBookmark))
				return;
			foreach (Bookmark bookmark in Bookmarks)
				if (IsMarkersEqual(bookmark, newBookmark)) {
					RemoveBookmark(bookmark, false, false);
					return;
				}
			Bookmarks.Add(newBookmark);
			Bookmarks[indexName].Invalidate();
			_CurrentBookmarkIndexName = indexName;
		}
		public void GotoBookmark(string indexName) {
			if (string.IsNullOrEmpty(indexName))
				return;
			GotoBookmark(Bookmarks[indexName]);
		}
		/// <summary>
		/// Member-style bookmarks are skipped; the beacon marks the destination, and the bookmark
		/// becomes current either way.
		/// </summary>
		void GotoBookmark(Bookmark bookmark) {
			if (bookmark == null || bookmark.Style == MarkerStyle.Member)
				return;
			TextView textView = bookmark.RestorePosition();
			_CollectingMarker = bookmark;
			if (StartBeacon(textView, bookmark) == false)
				_CollectingMarker = null;
			_CurrentBookmarkIndexName = bookmark.IndexName;
		}
		/// <summary>
		/// With no current bookmark, navigation starts at the first one; otherwise it moves from
		/// the current name.
		/// </summary>
		public void GotoNextBookmark() {
			if (string.IsNullOrEmpty(_CurrentBookmarkIndexName))
				SetFirstBookmark();
			else
				GotoBookmark(Bookmarks.Next(_CurrentBookmarkIndexName));
		}
		public void GotoPreviousBookmark() {
			if (string.IsNullOrEmpty(_CurrentBookmarkIndexName))
				SetFirstBookmark();
			else
				GotoBookmark(Bookmarks.Previous(_CurrentBookmarkIndexName));
		}
		/// <summary>
		/// After a removal, the previous bookmark becomes current so navigation resumes from its
		/// neighbour; with none before it, current is cleared.
		/// </summary>
		void SetCurrentPreviousBookmark(string currentName) {
			if (string.IsNullOrEmpty(currentName))
				return;
			Bookmark prevMarker = Bookmarks.Previous(currentName);
			if (prevMarker == null) {
				_CurrentBookmarkIndexName = null;
				return;
			}
			_CurrentBookmarkIndexName = prevMarker.IndexName;
		}
		void SetCurrentPreviousBookmark(Bookmark currentMarker) {
			if (currentMarker == null)
				return;
			SetCurrentPreviousBookmark(currentMarker.IndexName);
		}
		/// <summary>
		/// A name that matches removes that bookmark. A non-empty name that matches nothing does
		/// nothing. An empty name removes the current bookmark, or the first when none is current.
		/// </summary>
		public void RemoveBookmark(string indexName) {
			Bookmark foundMarker = Bookmarks[indexName];
			if (foundMarker != null) {
				SetCurrentPreviousBookmark(foundMarker);
				RemoveBookmark(foundMarker);
				return;
			}
			if (!string.IsNullOrEmpty(indexName))
				return;
			if (Bookmarks.Count == 0)
				return;
			foundMarker = Bookmarks[_CurrentBookmarkIndexName];
			if (foundMarker == null)
				foundMarker = Bookmarks[0];
			if (foundMarker == null)
				return;
			SetCurrentPreviousBookmark(foundMarker);
			RemoveBookmark(foundMarker);
		}
		void RemoveBookmark(Bookmark bookmark) {
			RemoveBookmark(bookmark, true);
		}
		void RemoveBookmark(Bookmark bookmark, bool showBeacon) {
			RemoveBookmark(bookmark, showBeacon, true);
		}
		/// <summary>
		/// Restoring the position moves the view to the bookmark before an optional beacon;
		/// invalidating before removal redraws the area it occupied.
		/// </summary>
		void RemoveBookmark(Bookmark bookmark, bool showBeacon, bool canChangeViewPosition) {
			if (bookmark == null)
				return;
			TextView textView = null;
			if (canChangeViewPosition)
				textView = bookmark.RestorePosition();
			if (showBeacon && textView != null)
				StartBeacon(textView, bookmark);
			bookmark.Invalidate();
			Bookmarks.Remove(bookmark);
		}
		#endregion
		private void txtCmdHardMarker_BeforeExpand(BeforeTextExpansionEventArgs ea) {
			_MarkerCount = Count;
			_MarkerIndex = 0;
			_MarkerPlaceholders.Clear();
		}
		/// <summary>
		/// Walks placeholder indices from the highest down. Each marker is created at the position
		/// the expansion tracked under its numbered name, so it reflects the final text rather than
		/// where the command ran. Entries whose stored index does not match are skipped. Each
		/// marker gets an undo unit; no dropped event is raised.
		/// </summary>
		public void DropExpandedMarkers(AfterTextExpansionEventArgs ea) {
			if (!Settings.MarkersEnabled)
				return;
			if (_MarkerPlaceholders.Count == 0)
				return;
			for (int i = _MarkerIndex - 1; i >= 0; i--) {
				EditPoint position = ea.GetPosition(string.Format(STR_MARKER_POS, i + 1));
				if (position == null)
					continue;
				MarkerPlaceholder markerPlaceholder = _MarkerPlaceholders[i];
				if (markerPlaceholder.MarkerIndex != (i + 1))
					continue;
				IMarker marker = new Marker(markerPlaceholder.TextDocument, position.Line, position.Offset, markerPlaceholder.MarkerStyle, markerPlaceholder.LifeSpan, markerPlaceholder.Hidden, markerPlaceholder.ViewPosition);
				if (marker != null) {
					Stack.Add(marker);
					CodeRush.UndoStack.Add(new MarkerUndoUnit(_Stack, marker));
				}
			}
			_MarkerPlaceholders.Clear();
		}
		private void txtCmdHardMarker_AfterExpand(AfterTextExpansionEventArgs ea) {
			DropExpandedMarkers(ea);
			StartTimerIfNecessary(ea.TextDocument);
		}

		/// <summary>
		/// Reloads settings only when the markers options page is among those changed.
		/// </summary>
		private void MarkerEnginePlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			if (!ea.OptionsPages.Contains(typeof(OptMarkers)))
				return;
			Settings.Load();
			OnSettingsChanged();
		}

		private void actClearMarkers_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = Count > 0;
		}
		/// <summary>
		/// Invalidates and cleans up every marker before the stack is cleared.
		/// </summary>
		private void actClearMarkers_Execute(ExecuteEventArgs ea) {
			foreach (IMarker marker in Stack) {
				if (marker.Style != MarkerStyle.Member)
					marker.Invalidate();
				Marker cleanUpMarker = marker as Marker;
				if (cleanUpMarker != null) {
					cleanUpMarker.CleanUpViewPosition();
					cleanUpMarker.CleanUp();
				}
			}
			Stack.Clear();
		}

		private void clsgMarkers_Changed(object sender, ColorSettingsChangedEventArgs e) {
			OnSettingsChanged();
		}

		/// <summary>
		/// Supplies defaults only for the default scheme, from a freshly loaded settings object
		/// rather than the shared one.
		/// </summary>
		private void clsgMarkers_CollectDefaults(object sender, CollectDefaultColorSettingsEventArgs ea) {
			if (ea == null || !ea.IsDefaultScheme)
				return;
			Settings settings = new Settings();
			settings.Load();
			ea.SetDefaultColor(this.clrsSystem, settings.MarkerSystemColor);
			ea.SetDefaultColor(this.clrsStandard, settings.MarkerStandardColor);
			ea.SetDefaultColor(this.clrsTransient, settings.MarkerTransientColor);
			ea.SetDefaultColor(this.clrsBookmark, settings.BookmarkColor);
			ea.SetDefaultColor(this.clrsBeacon, settings.BeaconColor);
		}

		/// <summary>
		/// Static and created at type load, so the static DropMarkerDuringExpansion can record
		/// placeholders; the before-expand handlers clear it for each expansion.
		/// </summary>
		static MarkerPlaceholderCollection _MarkerPlaceholders = new MarkerPlaceholderCollection();
	}
}
