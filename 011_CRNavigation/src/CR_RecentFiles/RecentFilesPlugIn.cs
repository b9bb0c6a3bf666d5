/*
 * Plug-in that keeps a list of recently opened files and shows it in a modal dialog from a File
 * menu action. InitializePlugIn reads the network-files option, creates the file collection and
 * loads it from file. Each DocumentOpening adds the opened file to the front of the collection,
 * and FinalizePlugIn saves it back. The dialog is created once on first use and shares the same
 * collection. A flag set when the dialog is shown and cleared on its Closed event keeps a second
 * show from starting while one is open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;
using DevExpress.CodeRush.Menus;
using CR_RecentFiles;
using System.IO;
using System.Windows.Forms;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Win32.Structs;

namespace CR_RecentFiles {
	public class RecentFilesPlugIn : StandardPlugIn {
    FileItemCollection _FileContainer = null;
    FrmFileList _FrmFileList = null;
    bool _UseNetworkFiles;
    private bool _FileListIsActive = false;
    private DevExpress.CodeRush.Core.Action actBrowseRecentFiles;
    private System.ComponentModel.IContainer components;

		public RecentFilesPlugIn()	{
			// The PlugIn must be initialized before any other components are used.
			// Required by the Visual Studio Designer.
			InitializeComponent();
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
      // Perform any required plugin startup here.
      // The IDE is still initializing when this event is called.

      // Load Options
      this.LoadOptions ();

      // Load the store of recent files.
      _FileContainer = new FileItemCollection();
      _FileContainer.LoadOptions();
      _FileContainer.AddFromFile();
		}

    /// <summary>
    /// Created on first access and reused afterwards, with the shared collection attached and the
    /// Closed handler wired once.
    /// </summary>
    private FrmFileList FrmFileList
    {
      get
      {
        if (_FrmFileList != null)
          return _FrmFileList;
        _FrmFileList = new FrmFileList();
        _FrmFileList.FileContainer = _FileContainer;
        _FrmFileList.Closed += new EventHandler(this._FrmFileList_Closed);
        return _FrmFileList;
      }
    }

		/// <summary>
		/// _FileContainer is used here without a null check, so this relies on InitializePlugIn
		/// having run.
		/// </summary>
		public override void FinalizePlugIn() {
			// Perform uninitialization here, the IDE is going to close
      _FileContainer.SaveToFile();
      if (_FrmFileList != null)
        _FrmFileList.Closed -= new EventHandler(this._FrmFileList_Closed);
			base.FinalizePlugIn();
		}

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.actBrowseRecentFiles = new DevExpress.CodeRush.Core.Action(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.actBrowseRecentFiles)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // actBrowseRecentFiles
      // 
      this.actBrowseRecentFiles.ActionName = "BrowseRecentFiles";
      this.actBrowseRecentFiles.ButtonText = "&Browse Recent Files...";
      this.actBrowseRecentFiles.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actBrowseRecentFiles.Description = "Displays a list of files worked on recently inside Visual Studio.";
      this.actBrowseRecentFiles.Image = ((System.Drawing.Bitmap)(null));
      this.actBrowseRecentFiles.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
      this.actBrowseRecentFiles.ParentMenu = "File";
      this.actBrowseRecentFiles.Position = -3;
      this.actBrowseRecentFiles.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actBrowseRecentFiles_Execute);
      this.actBrowseRecentFiles.PositionMenuButton += new DevExpress.CodeRush.Core.PositionMenuButtonEventHandler(this.actBrowseRecentFiles_PositionMenuButton);
      // 
      // RecentFilesPlugIn
      // 
      this.DocumentOpening += new DevExpress.CodeRush.Core.DocumentOpeningEventHandler(this.RecentFilesPlugIn_DocumentOpening);
      this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.RecentFilesPlugIn_OptionsChanged);
      ((System.ComponentModel.ISupportInitialize)(this.actBrowseRecentFiles)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Reads the same storage, section, key and default as RecentFilesOptions; only UseNetworkFiles
    /// is cached here.
    /// </summary>
    private void LoadOptions()
    {
      using (DecoupledStorage storage = CodeRush.Options.GetStorage (CodeRush.Options.Categories.IDE, "Recent Files Options")){
        _UseNetworkFiles = storage.ReadBoolean ("Options", "UseNetworkFiles", true);
      }
    }    

    /// <summary>
    /// Centers the form on the rectangle: a 1000x800 rectangle at (100,50) has its middle at
    /// (600,450), so a 400x300 form goes to (400,300). Only negative coordinates are clamped to 0.
    /// </summary>
    private static void PositionFormInRectCenter (Form form, Rectangle rect)
    {
      Point midPtScreen = new Point (rect.Left + (rect.Width / 2), rect.Top + (rect.Height / 2));
      Point newLocation = new Point (midPtScreen.X - (form.Bounds.Width / 2), midPtScreen.Y - (form.Bounds.Height / 2));
      
      // Set to zero if < 0
      if (newLocation.X < 0){
        newLocation.X = 0;
      }
      if (newLocation.Y < 0){
        newLocation.Y = 0;
      }
      form.Location = newLocation;
    }
    
    private void actBrowseRecentFiles_Execute (DevExpress.CodeRush.Core.ExecuteEventArgs ea)
    {
      if (_FileContainer == null || _FileListIsActive)
        return;
      try {
        EventNexus.OnFeatureInvoked ("Navigation", "Browse Recent Files");
        _FileListIsActive = true;
        // The dialog is prepared before centering, so the centering below sets the final location
        // even after CorrectLocation has moved the form.
        _FileContainer.UpdateAccessDates();
        this.FrmFileList.LoadOptions();
        this.FrmFileList.CorrectLocation();
        this.FrmFileList.ApplyFilters();
        RECT Rect = NativeMethods.GetWindowRect (CodeRush.IDE.Handle);
        PositionFormInRectCenter (this.FrmFileList, Rect.ToRectangle());
        // ShowDialog blocks until the dialog closes; the finally block then reactivates
        // CodeRush.Windows.Active, even if a step above throws.
        this.FrmFileList.ShowDialog (CodeRush.IDE);
      } finally {
        CodeRush.Windows.Active.Activate();
      }
    }
    
    /// <summary>
    /// Moves this action's menu button to the index of the first menu control whose command has the
    /// given Guid and ID; if none matches, the button keeps its position.
    /// </summary>
    private void actBrowseRecentFiles_PositionMenuButton (DevExpress.CodeRush.Core.PositionMenuButtonEventArgs ea)
    {
      foreach (IMenuControl iMenuControl in ea.Container) {
        Command lCommand = iMenuControl.Command;
        if (lCommand == null)
          continue;
        if (lCommand.Guid != "{D309F791-903F-11D0-9EFC-00A0C911004F}")
          continue;
        if (lCommand.ID != 780)
          continue;
        ea.Button.MoveTo(iMenuControl.Index);
        break;
      }
    }

		private void RecentFilesPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
      // Only changes to the OptRecentFiles page cause a reload.
      if (! ea.OptionsPages.Contains (typeof(OptRecentFiles)))
        return;
      LoadOptions();
      if (_FileContainer != null) {
        _FileContainer.RefreshDatas();
      }
		}

    private void RecentFilesPlugIn_DocumentOpening (DevExpress.CodeRush.Core.DocumentOpeningEventArgs e)
    {
      string lFileName = e.FileName;

      // A file is skipped when it does not exist, when IsDXViewShadowFile accepts it, when it has
      // the Temporary attribute, or when it is on a network path while network files are off;
      // attributes are read only for files that exist.
      if (! File.Exists (lFileName))
        return;
      
      if (SourceModelUtils.IsDXViewShadowFile (lFileName))
        return;

      FileAttributes attrib = File.GetAttributes (lFileName);
      if (_FileContainer == null || (attrib & FileAttributes.Temporary) == FileAttributes.Temporary)
        return;
      if (! _UseNetworkFiles && FileItem.IsNetworkPath (lFileName))
        return;

      FileItem lNewItem = _FileContainer.MakeFileItem (lFileName);
      _FileContainer.FilterFileItem (lNewItem);
      // Removing the name first and then inserting at index 0 puts the newest opened file at the
      // front.
      _FileContainer.Remove (lFileName);
      _FileContainer.Insert (0, lNewItem);
    }
    
    private void _FrmFileList_Closed(object sender, EventArgs e) {
      _FileListIsActive = false;
    }

    
	}
}
