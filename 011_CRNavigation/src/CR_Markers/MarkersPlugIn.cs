/*
 * Provides CodeRush commands for a marker stack and for bookmarks, and every handler hands the
 * real work to CodeRush.Markers or CodeRush.Selection. InitializeComponent creates the actions,
 * hints and text command, and hooks each Execute and CheckAvailability event to the handlers
 * below. Collect-and-paste and swap record what they started in _CurrentAction, and the
 * MarkerCollected handler finishes that work once CodeRush reports the collection. Marker actions
 * and bookmark actions are enabled by two separate flags in a lazily loaded Settings object, which
 * is dropped whenever the Markers options page changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace CR_Markers
{
	public class MarkersPlugIn : StandardPlugIn
    {
        #region Constants
        const string STR_MARKER_POS = "$Marker{0}Pos$";
        internal const string STR_Transient = "Transient";
        internal const string STR_FadeAwayTime = "FadeAwayTime";
        internal const int INT_DefaultFadeAwayTime = 10;
        internal const float FLT_LineHeightPercentageStart = 0.7f;
        internal const int INT_MaxRadius = 75;
        #endregion Constants

		#region Local enumerations
		/// <summary>
		/// Tells the MarkerCollected handler which command caused the collection, so it knows
		/// whether to paste, only show a hint, or do nothing.
		/// </summary>
		enum CurrentAction
		{
			None,
			CollectAndPaste,
			Swap
		};
		#endregion Local enumerations

		#region Variables
		/// <summary>
		/// Set by a command handler before it calls Collect or Swap, and set back to None by
		/// MarkersPlugIn_MarkerCollected once it has acted on it.
		/// </summary>
		CurrentAction _CurrentAction;

        /// <summary>
        /// Cache behind the Settings property; null means it is rebuilt on the next access.
        /// </summary>
        private DevExpress.CodeRush.Core.Markers.Settings _Settings;
		#endregion Variables

        #region Action Definitions Region
		private DevExpress.CodeRush.Core.Action cmdDropMarker;
		private DevExpress.CodeRush.Core.Action cmdSwapMarkers;
		private DevExpress.CodeRush.Core.Action cmdCollectMarkerAndPaste;
		private DevExpress.CodeRush.Core.Action cmdMarkerSelect;
		private DevExpress.CodeRush.PlugInCore.ActionHint actHntSwapMarkers;
		private DevExpress.CodeRush.PlugInCore.ActionHint actHntDropMarker;
		private DevExpress.CodeRush.PlugInCore.ActionHint actHntCollectAndPasteMarker;
		#endregion
		
        #region Component Designer generated code

        
		/// <summary>
		/// Owns every action, hint and text command built in InitializeComponent.
		/// </summary>
		private IContainer components;	//NOTE: The following procedure is required by the Component Designer
										//It can be modified using the Component Designer.  
										//Do not modify it using the code editor.
		
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkersPlugIn));
            DevExpress.CodeRush.Core.Parameter parameter7 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter8 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter9 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter10 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter11 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter parameter12 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            this.cmdDropMarker = new DevExpress.CodeRush.Core.Action(this.components);
            this.cmdSwapMarkers = new DevExpress.CodeRush.Core.Action(this.components);
            this.cmdCollectMarkerAndPaste = new DevExpress.CodeRush.Core.Action(this.components);
            this.actHntDropMarker = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.actHntSwapMarkers = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.actHntCollectAndPasteMarker = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.cmdMarkerSelect = new DevExpress.CodeRush.Core.Action(this.components);
            this.actHntDropSelection = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.cmdGotoBookmark = new DevExpress.CodeRush.Core.Action(this.components);
            this.cmdToggleBookmark = new DevExpress.CodeRush.Core.Action(this.components);
            this.cmdGotoPreviousBookmark = new DevExpress.CodeRush.Core.Action(this.components);
            this.cmdGotoNextBookmark = new DevExpress.CodeRush.Core.Action(this.components);
            this.cmdRemoveBookmark = new DevExpress.CodeRush.Core.Action(this.components);
            this.actHntToggleMarker = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.txtAddNamedBookmark = new DevExpress.CodeRush.Core.TextCommand(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdDropMarker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdSwapMarkers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdCollectMarkerAndPaste)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntDropMarker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntSwapMarkers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntCollectAndPasteMarker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdMarkerSelect)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntDropSelection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdGotoBookmark)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdToggleBookmark)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdGotoPreviousBookmark)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdGotoNextBookmark)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdRemoveBookmark)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntToggleMarker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtAddNamedBookmark)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cmdDropMarker
            // 
            this.cmdDropMarker.ActionName = "MarkerDrop";
            this.cmdDropMarker.ButtonText = "Drop Marker";
            this.cmdDropMarker.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Code;
            this.cmdDropMarker.Description = "Drops a marker at the current caret position";
            this.cmdDropMarker.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdDropMarker.Image")));
            this.cmdDropMarker.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdDropMarker.ToolbarItem.ButtonIsPressed = false;
            this.cmdDropMarker.ToolbarItem.Caption = null;
            this.cmdDropMarker.ToolbarItem.Image = null;
            this.cmdDropMarker.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdDropMarker_Execute);
            this.cmdDropMarker.CheckAvailability += new

            DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.Markers_CheckAvailability);
            // 
            // cmdSwapMarkers
            // 
            this.cmdSwapMarkers.ActionName = "MarkerSwap";
            this.cmdSwapMarkers.ButtonText = "Swap Markers";
            this.cmdSwapMarkers.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Code;
            this.cmdSwapMarkers.Description = "Swaps the cursor with the topmost marker";
            this.cmdSwapMarkers.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdSwapMarkers.Image")));
            this.cmdSwapMarkers.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdSwapMarkers.ToolbarItem.ButtonIsPressed = false;
            this.cmdSwapMarkers.ToolbarItem.Caption = null;
            this.cmdSwapMarkers.ToolbarItem.Image = null;
            this.cmdSwapMarkers.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdSwapMarkers_Execute);
            this.cmdSwapMarkers.CheckAvailability += new

            DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.Markers_CheckAvailability);
            // 
            // cmdCollectMarkerAndPaste
            // 
            this.cmdCollectMarkerAndPaste.ActionName = "MarkerCollectAndPaste";
            this.cmdCollectMarkerAndPaste.ButtonText = "Collect Marker with Paste";
            this.cmdCollectMarkerAndPaste.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Code;
            this.cmdCollectMarkerAndPaste.Description = "Collects the marker at the top of the stack and pastes the contents of the clipboa" +
                "rd";
            this.cmdCollectMarkerAndPaste.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdCollectMarkerAndPaste.Image")));
            this.cmdCollectMarkerAndPaste.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdCollectMarkerAndPaste.ToolbarItem.ButtonIsPressed = false;
            this.cmdCollectMarkerAndPaste.ToolbarItem.Caption = null;
            this.cmdCollectMarkerAndPaste.ToolbarItem.Image = null;
            this.cmdCollectMarkerAndPaste.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdCollectMarkerAndPaste_Execute);
            this.cmdCollectMarkerAndPaste.CheckAvailability += new

            DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.Markers_CheckAvailability);
            // 
            // actHntDropMarker
            // 
            this.actHntDropMarker.Color = System.Drawing.Color.SlateBlue;
            this.actHntDropMarker.DisplayLimit = 4;
            this.actHntDropMarker.Feature = "Navigation";
            this.actHntDropMarker.OptionsPath = null;
            this.actHntDropMarker.ResetDisplayCountOnStartup = false;
            this.actHntDropMarker.Text = "Drop Marker";

            // 
            // actHntSwapMarkers
            // 
            this.actHntSwapMarkers.Color = System.Drawing.Color.SlateBlue;
            this.actHntSwapMarkers.DisplayLimit = 4;
            this.actHntSwapMarkers.Feature = "Navigation";
            this.actHntSwapMarkers.OptionsPath = null;
            this.actHntSwapMarkers.ResetDisplayCountOnStartup = false;
            this.actHntSwapMarkers.Text = "Swap Markers";

            // 
            // actHntCollectAndPasteMarker
            // 
            this.actHntCollectAndPasteMarker.Color = System.Drawing.Color.SlateBlue;
            this.actHntCollectAndPasteMarker.DisplayLimit = 4;
            this.actHntCollectAndPasteMarker.Feature = "Navigation";
            this.actHntCollectAndPasteMarker.OptionsPath = null;
            this.actHntCollectAndPasteMarker.ResetDisplayCountOnStartup = false;
            this.actHntCollectAndPasteMarker.Text = "Collect Marker & Paste";

            // 
            // cmdMarkerSelect
            // 
            this.cmdMarkerSelect.ActionName = "MarkerSelect";
            this.cmdMarkerSelect.ButtonText = "Select to Marker";
            this.cmdMarkerSelect.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Code;
            this.cmdMarkerSelect.Description = "Selects from the active edit point to the topmost marker in the stack";
            this.cmdMarkerSelect.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdMarkerSelect.Image")));
            this.cmdMarkerSelect.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdMarkerSelect.ToolbarItem.ButtonIsPressed = false;
            this.cmdMarkerSelect.ToolbarItem.Caption = null;
            this.cmdMarkerSelect.ToolbarItem.Image = null;
            this.cmdMarkerSelect.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdMarkerSelect_Execute);
            this.cmdMarkerSelect.CheckAvailability += new

            DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.Markers_CheckAvailability);
            // 
            // actHntDropSelection
            // 
            this.actHntDropSelection.Color = System.Drawing.Color.SlateBlue;
            this.actHntDropSelection.DisplayLimit = 4;
            this.actHntDropSelection.Feature = "Navigation";
            this.actHntDropSelection.OptionsPath = null;
            this.actHntDropSelection.ResetDisplayCountOnStartup = false;
            this.actHntDropSelection.Text = "Drop Selection";

            // 
            // cmdGotoBookmark
            // 
            this.cmdGotoBookmark.ActionName = "BookmarkGoto";
            this.cmdGotoBookmark.ButtonText = "Goto Bookmark";
            this.cmdGotoBookmark.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Code;
            this.cmdGotoBookmark.Description = "Go to bookmark";
            this.cmdGotoBookmark.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdGotoBookmark.Image")));
            this.cmdGotoBookmark.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            parameter7.DefaultValue = "";
            parameter7.Description = "The index of bookmark";
            parameter7.Name = "IndexName";
            parameter7.Optional = false;
            this.cmdGotoBookmark.Parameters.Add(parameter7);
            this.cmdGotoBookmark.ToolbarItem.ButtonIsPressed = false;
            this.cmdGotoBookmark.ToolbarItem.Caption = null;
            this.cmdGotoBookmark.ToolbarItem.Image = null;
            this.cmdGotoBookmark.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdGotoBookmark_Execute);
            this.cmdGotoBookmark.CheckAvailability += new

            DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.Bookmarks_CheckAvailability);
            // 
            // cmdToggleBookmark
            // 
            this.cmdToggleBookmark.ActionName = "BookmarkToggle";
            this.cmdToggleBookmark.ButtonText = "Toggle Bookmark";
            this.cmdToggleBookmark.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Code;
            this.cmdToggleBookmark.Description = "Toggle bookmark";
            this.cmdToggleBookmark.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdToggleBookmark.Image")));
            this.cmdToggleBookmark.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            parameter8.DefaultValue = "";
            parameter8.Description = "The number bookmark";
            parameter8.Name = "IndexName";
            parameter8.Optional = true;
            this.cmdToggleBookmark.Parameters.Add(parameter8);
            this.cmdToggleBookmark.ToolbarItem.ButtonIsPressed = false;
            this.cmdToggleBookmark.ToolbarItem.Caption = null;
            this.cmdToggleBookmark.ToolbarItem.Image = null;
            this.cmdToggleBookmark.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdToggleBookmark_Execute);
            this.cmdToggleBookmark.CheckAvailability += new

            DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.Bookmarks_CheckAvailability);

            // 
            // cmdGotoPreviousBookmark
            // 
            this.cmdGotoPreviousBookmark.ActionName = "BookmarkGotoPrevious";
            this.cmdGotoPreviousBookmark.ButtonText = "Go to Previous Bookmark";
            this.cmdGotoPreviousBookmark.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Code;
            this.cmdGotoPreviousBookmark.Description = "Go to previous bookmark";
            this.cmdGotoPreviousBookmark.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdGotoPreviousBookmark.Image")));
            this.cmdGotoPreviousBookmark.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            parameter9.DefaultValue = "";
            parameter9.Description = "The number bookmark";
            parameter9.Name = "IndexName";
            parameter9.Optional = true;
            this.cmdGotoPreviousBookmark.Parameters.Add(parameter9);
            this.cmdGotoPreviousBookmark.ToolbarItem.ButtonIsPressed = false;
            this.cmdGotoPreviousBookmark.ToolbarItem.Caption = null;
            this.cmdGotoPreviousBookmark.ToolbarItem.Image = null;
            this.cmdGotoPreviousBookmark.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdGotoPreviousBookmark_Execute);
            this.cmdGotoPreviousBookmark.CheckAvailability += new

            DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.Bookmarks_CheckAvailability);

            // 
            // cmdGotoNextBookmark
            // 
            this.cmdGotoNextBookmark.ActionName = "BookmarkGotoNext";
            this.cmdGotoNextBookmark.ButtonText = "Go to Next Bookmark";
            this.cmdGotoNextBookmark.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Code;
            this.cmdGotoNextBookmark.Description = "Go to next bookmark";
            this.cmdGotoNextBookmark.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdGotoNextBookmark.Image")));
            this.cmdGotoNextBookmark.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            parameter10.DefaultValue = "";
            parameter10.Description = "The number bookmark";
            parameter10.Name = "IndexName";
            parameter10.Optional = true;
            this.cmdGotoNextBookmark.Parameters.Add(parameter10);
            this.cmdGotoNextBookmark.ToolbarItem.ButtonIsPressed = false;
            this.cmdGotoNextBookmark.ToolbarItem.Caption = null;
            this.cmdGotoNextBookmark.ToolbarItem.Image = null;
            this.cmdGotoNextBookmark.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdGotoNextBookmark_Execute);
            this.cmdGotoNextBookmark.CheckAvailability += new

            DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.Bookmarks_CheckAvailability);

            // 
            // cmdRemoveBookmark
            // 
            this.cmdRemoveBookmark.ActionName = "BookmarkRemove";
            this.cmdRemoveBookmark.ButtonText = "Remove Bookmark";
            this.cmdRemoveBookmark.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Code;
            this.cmdRemoveBookmark.Description = "Remove bookmark";
            this.cmdRemoveBookmark.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdRemoveBookmark.Image")));
            this.cmdRemoveBookmark.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            parameter11.DefaultValue = "";
            parameter11.Description = "The number bookmark";
            parameter11.Name = "IndexName";
            parameter11.Optional = true;
            this.cmdRemoveBookmark.Parameters.Add(parameter11);
            this.cmdRemoveBookmark.ToolbarItem.ButtonIsPressed = false;
            this.cmdRemoveBookmark.ToolbarItem.Caption = null;
            this.cmdRemoveBookmark.ToolbarItem.Image = null;
            this.cmdRemoveBookmark.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdRemoveBookmark_Execute);
            this.cmdRemoveBookmark.CheckAvailability += new

            DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.Bookmarks_CheckAvailability);
            // 
            // actHntToggleMarker
            // 
            this.actHntToggleMarker.Color = System.Drawing.Color.SlateBlue;
            this.actHntToggleMarker.Feature = "Bookmark";
            this.actHntToggleMarker.OptionsPath = null;
            this.actHntToggleMarker.ResetDisplayCountOnStartup = false;
            this.actHntToggleMarker.Text = "Toggle bookmark";
            // 
            // txtAddNamedBookmark
            // 
            this.txtAddNamedBookmark.CommandName = "AddNamedBookmark";
            this.txtAddNamedBookmark.Description = "Adds the named bookmark at the specified location.";
            parameter12.DefaultValue = "";
            parameter12.Description = "Name of the bookmark to add.";
            parameter12.Name = "name";
            parameter12.Optional = false;
            this.txtAddNamedBookmark.Parameters.Add(parameter12);
            this.txtAddNamedBookmark.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtAddNamedBookmark_Execute);
            // 
            // MarkersPlugIn
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.MarkersPlugIn_OptionsChanged);
            this.MarkerCollected += new DevExpress.CodeRush.Core.MarkerEventHandler(this.MarkersPlugIn_MarkerCollected);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdDropMarker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdSwapMarkers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdCollectMarkerAndPaste)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntDropMarker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntSwapMarkers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntCollectAndPasteMarker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdMarkerSelect)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntDropSelection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdGotoBookmark)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdToggleBookmark)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdGotoPreviousBookmark)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdGotoNextBookmark)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdRemoveBookmark)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntToggleMarker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtAddNamedBookmark)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

        /// <summary>
        /// The plug-in adds itself to the given container before its components are created.
        /// </summary>
        public MarkersPlugIn(System.ComponentModel.IContainer aContainer)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            aContainer.Add (this);
            InitializeComponent();
        }

        public MarkersPlugIn()
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            InitializeComponent();
        }
        #endregion Component Designer generated code
		
		/// <summary>
		/// All setup is done in InitializeComponent, so nothing more is needed here.
		/// </summary>
		public override void InitializePlugIn()
		{
		}


        #region Action event handlers
        /// <summary>
        /// CollectAndPaste is recorded only when the stack holds a marker; with an empty stack the
        /// state is None, so any MarkerCollected event that follows pastes nothing.
        /// </summary>
        private void cmdCollectMarkerAndPaste_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
		{
			_CurrentAction = CodeRush.Markers.Count > 0 ? CurrentAction.CollectAndPaste : CurrentAction.None;
			TextViewSelection oCurrentSelection = CodeRush.TextViews.Active.Selection;
			CodeRush.Markers.Collect();
		}

		private void cmdDropMarker_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
		{
			DropMarker();
		}

        /// <summary>
        /// After selecting, the use of the feature is reported to the event nexus under the
        /// Selection Tools category.
        /// </summary>
        private void cmdMarkerSelect_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
        {
            CodeRush.Selection.SelectToMarker();
            DevExpress.CodeRush.Core.EventNexus.OnFeatureInvoked("Selection Tools", "Select to Marker");
        }

		/// <summary>
		/// With an empty stack there is nothing to swap with, so the command drops a marker
		/// instead; a later swap then has a target.
		/// </summary>
		private void cmdSwapMarkers_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs e)
		{
			if (CodeRush.Markers.Count > 0)
			{
				_CurrentAction = CurrentAction.Swap;
				CodeRush.Markers.Swap();
			}
			else
			{
				this.DropMarker();
			}
		}
        #endregion Action event handlers

		#region Local methods
		/// <summary>
		/// Runs after CodeRush collects a marker. For collect-and-paste it replaces the current
		/// selection with the clipboard text, formats it, then collapses the selection, passing
		/// AnchorIsAtStart to Clear. Each case resets _CurrentAction first, so a later collection
		/// from any other source falls to no case and does nothing.
		/// </summary>
		void MarkersPlugIn_MarkerCollected(MarkerEventArgs ea)
		{
			switch(_CurrentAction)
			{
				case CurrentAction.CollectAndPaste:
                    string strClipboardText = CodeRush.Clipboard.GetText();
                    CodeRush.Selection.Text = strClipboardText;
                    TextDocument oTextDocument = CodeRush.Documents.ActiveTextDocument;
     				// The paste has already happened; the formatting and the collapse are skipped
     				// only when there is no active document or view.
     				if (oTextDocument != null)
                    {
						oTextDocument.FormatSelection();
                        TextView oTextView = oTextDocument.ActiveView;
                        if (oTextView != null)
                        {
                            if (oTextView.Selection != null && oTextView.Selection.Exists)
                            {
                                bool boolMoveToStartOfSelection = oTextView.Selection.AnchorIsAtStart;
                                oTextView.Selection.Clear(boolMoveToStartOfSelection);
                            }
                        }
                    }
					_CurrentAction = CurrentAction.None;
					actHntCollectAndPasteMarker.PointToCaret();
					break;
				case CurrentAction.Swap:
					_CurrentAction = CurrentAction.None;
					actHntSwapMarkers.PointToCaret();
					break;
			}
		}


        #region Bookmarks

        /// <summary>
        /// If IndexName is empty, an unnamed bookmark is added at the caret. Otherwise the named
        /// bookmark is toggled at the caret of the active view.
        /// </summary>
        private void cmdToggleBookmark_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
        {
            var parameters = ea.Action.Parameters;
            if (parameters == null || parameters.Count == 0)
            {
                this.AddBookmark();
            }
            var parameterValue = (string)parameters["IndexName"].Value;
            if (String.IsNullOrEmpty(parameterValue))
            {
                this.AddBookmark();
                return;
            }
            this.ToggleBookmark(parameterValue, CodeRush.TextViews.Active);
        }

        /// <summary>
        /// An empty IndexName leaves the caret where it is; any other value is passed on unchanged
        /// as the bookmark key.
        /// </summary>
        private void cmdGotoBookmark_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
        {
            var parameters = ea.Action.Parameters;
            if (parameters == null || parameters.Count == 0)
            {
                this.AddBookmark();
            }
            var parameterValue = (string)parameters["IndexName"].Value;
            if (String.IsNullOrEmpty(parameterValue))
	        {
		        return;
	        }
	        this.GotoBookmark(parameterValue);
        }

        private void cmdGotoPreviousBookmark_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
        {
            CodeRush.Markers.GotoPreviousBookmark();
        }

        private void cmdGotoNextBookmark_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
        {
            CodeRush.Markers.GotoNextBookmark();
        }

		/// <summary>
		/// The IndexName value goes to RemoveBookmark as given, even when it is empty.
		/// </summary>
		private void cmdRemoveBookmark_Execute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
		{
            var parameters = ea.Action.Parameters;
            if (parameters == null || parameters.Count == 0)
            {
                this.AddBookmark();
            }
			string bookmarkName = (string)parameters["IndexName"].Value;
            CodeRush.Markers.RemoveBookmark(bookmarkName);
		}

        /// <summary>
        /// The current selection is dropped as a marker, and the hint is then placed at the caret.
        /// </summary>
        void DropMarker()
        {
            CodeRush.Markers.DropSelection();
            actHntDropMarker.PointToCaret();
        }

        /// <summary>
        /// Reads the line and offset from the active view's caret.
        /// </summary>
        private void AddBookmark()
        {
            var caretPosition = CodeRush.TextViews.Active.Caret.SourcePoint;
            var textDocument = CodeRush.TextViews.Active.TextDocument;
            CodeRush.Markers.AddBookmark(textDocument, caretPosition.Line, caretPosition.Offset);
        }

        /// <summary>
        /// Static so that both the view-based overload and the text command can call it with an
        /// explicit document and position.
        /// </summary>
        static void ToggleBookmark(string bookmarkName, TextDocument doc, int line, int offset)
        {
            CodeRush.Markers.ToggleBookmark(bookmarkName, doc, line, offset);
        }

        /// <summary>
        /// A null view is ignored. Otherwise the caret line and offset are read from the view and
        /// passed to the static overload.
        /// </summary>
        void ToggleBookmark(string bookmarkName, TextView textView)
        {
            if (textView == null)
                return;

            int iInsertionPointLine = textView.Caret.Line;
            int iInsertionPointOffset = textView.Caret.Offset;
            TextDocument textDocument = textView.TextDocument;

            ToggleBookmark(bookmarkName, textDocument, iInsertionPointLine, iInsertionPointOffset);
        }

        void GotoBookmark(string indexNumber)
        {
            CodeRush.Markers.GotoBookmark(indexNumber);
        }
        #endregion

 
        /// <summary>
        /// Read through the Settings property, so this check is what first triggers the lazy load.
        /// </summary>
        private void Markers_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            ea.Available = Settings.MarkersEnabled;
        }

        private void Bookmarks_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            ea.Available = Settings.BookmarksEnabled;
        }

        /// <summary>
        /// Only changes to the Markers page clear the cache; the next availability check then
        /// builds a fresh Settings object.
        /// </summary>
        void MarkersPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Changes to the Markers page must cause settings reload.
            if (ea.OptionsPages.Contains(@"Editor\Navigation\Markers"))
                _Settings = null;
        }
        #endregion Local methods

        #region Properties
        /// <summary>
        /// Created on first use and kept until MarkersPlugIn_OptionsChanged sets the field to null.
        /// </summary>
        DevExpress.CodeRush.Core.Markers.Settings Settings
        {
            get
            {
                if (_Settings == null)
                    _Settings = new DevExpress.CodeRush.Core.Markers.Settings();

                return _Settings;
            }
        }
        #endregion Properties
        private DevExpress.CodeRush.PlugInCore.ActionHint actHntDropSelection;
        private DevExpress.CodeRush.Core.Action cmdGotoBookmark;
        private DevExpress.CodeRush.Core.Action cmdToggleBookmark;
        private DevExpress.CodeRush.Core.Action cmdGotoPreviousBookmark;
        private DevExpress.CodeRush.Core.Action cmdGotoNextBookmark;
        private DevExpress.CodeRush.Core.Action cmdRemoveBookmark;
        private DevExpress.CodeRush.PlugInCore.ActionHint actHntToggleMarker;
        private DevExpress.CodeRush.Core.TextCommand txtAddNamedBookmark;
        
        /// <summary>
        /// Text command that places a named bookmark at the command's insertion point rather than
        /// at the caret. Any bookmark with that name is removed first, so the toggle that follows
        /// never finds an existing one with the same name.
        /// </summary>
        private void txtAddNamedBookmark_Execute(DevExpress.CodeRush.Core.ExecuteTextCommandEventArgs ea)
        {
            var parameters = txtAddNamedBookmark.Parameters;
            if (parameters == null || parameters.Count == 0 || !parameters.Contains("name"))
            {
                this.AddBookmark();
            }
            var nameParameter = parameters["name"].ValueAsStr;
            // An empty name stops here before anything is removed or toggled.
            if (String.IsNullOrEmpty(nameParameter))
	        {
		        return;
	        }

            CodeRush.Markers.RemoveBookmark(nameParameter);
            ToggleBookmark(nameParameter, ea.TextDocument, ea.InsertionPoint.Line, ea.InsertionPoint.Offset);
        }
	}
}
