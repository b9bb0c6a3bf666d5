using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.Menus;

using DevExpress.CodeRush.Core;
// ReSharper disable InconsistentNaming

namespace CR_SmartSelections
{
	/// <summary>
	/// Options page for smart cut and copy selections.
	/// </summary>
	public class OptSmartSelections : OptionsPage
	{
		// Local Variables
		private System.ComponentModel.Container components = null;
		private CheckEdit chkEnabled;
		private CheckEdit chkPasteReplacePrimitives;
		private CheckEdit chkIncludeWhitespace;

		// Constructors
		public OptSmartSelections()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}


		protected override void Initialize() 
		{
			base.Initialize();
		}

		// Static Members
		public static string GetCategory() 
		{
		   return "Editor\\Clipboard";
		}

		public static string GetPageName() 
		{
		   return "Smart Cut(Copy)";
		}
        
		public static DecoupledStorage Storage {
			get 
			{
				return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
			}
		}

		// Public Members
		public override string Category 
		{
		   get { return GetCategory(); } 
		}

		public override string PageName 
		{
		   get { return GetPageName(); }
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkIncludeWhitespace = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkPasteReplacePrimitives = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeWhitespace.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkPasteReplacePrimitives.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new System.Drawing.Point(8, 8);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Properties.Caption = "&Enabled";
			this.chkEnabled.Size = new System.Drawing.Size(180, 19);
			this.chkEnabled.TabIndex = 0;
			this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
			// 
			// chkIncludeWhitespace
			// 
			this.chkIncludeWhitespace.Location = new System.Drawing.Point(20, 36);
			this.chkIncludeWhitespace.Name = "chkIncludeWhitespace";
			this.chkIncludeWhitespace.Properties.Caption = "&Include surrounding white space in smart selections";
			this.chkIncludeWhitespace.Size = new System.Drawing.Size(448, 19);
			this.chkIncludeWhitespace.TabIndex = 1;
			// 
			// chkPasteReplacePrimitives
			// 
			this.chkPasteReplacePrimitives.Location = new System.Drawing.Point(20, 64);
			this.chkPasteReplacePrimitives.Name = "chkPasteReplacePrimitives";
			this.chkPasteReplacePrimitives.Properties.Caption = "&Include primitive literals in smart selections.";
			this.chkPasteReplacePrimitives.Size = new System.Drawing.Size(448, 19);
			this.chkPasteReplacePrimitives.TabIndex = 2;
			// 
			// OptSmartSelections
			// 
			this.Controls.Add(this.chkPasteReplacePrimitives);
			this.Controls.Add(this.chkIncludeWhitespace);
			this.Controls.Add(this.chkEnabled);
			this.Name = "OptSmartSelections";
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSmartSelections_RestoreDefaults);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptSmartSelections_PreparePage);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptSmartSelections_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeWhitespace.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkPasteReplacePrimitives.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		// This is a very useful event that fires when the Options object
		// supporting this page changes. This might be because of synchronization
		// between different machines/windows, or for many other reasons.    
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) 
		{
			Reload( ea.Storage );
		}

		/// <summary>
		/// The two dependent options are editable only while smart selections are enabled.
		/// </summary>
		private void EnableControls(bool enable)
		{
			chkIncludeWhitespace.Enabled = enable;
			chkPasteReplacePrimitives.Enabled = enable;
		}

		public void TransferToControls(SelectionOptions options)
		{
			if (options == null)
				return;

			chkEnabled.Checked = options.Enabled;
			chkIncludeWhitespace.Checked = options.IncludeWhiteSpace;
			chkPasteReplacePrimitives.Checked = options.PasteReplacePrimitives;
			// The enabled states are set here as well, since assigning Checked may not raise
			// CheckedChanged when the value is unchanged.
			chkIncludeWhitespace.Enabled = chkEnabled.Checked;
			chkPasteReplacePrimitives.Enabled = chkEnabled.Checked;
		}

		public void TransferFromControls(SelectionOptions options)
		{
			if (options == null)
				return;

			options.Enabled = chkEnabled.Checked;
			options.IncludeWhiteSpace = chkIncludeWhitespace.Checked;
			options.PasteReplacePrimitives = chkPasteReplacePrimitives.Checked;
		}


		// Static Functions
		/// <summary>
		/// Returns an instance of our OptionStruct object initialized to
		/// the values stored in the Data storage.
		/// </summary>
		/// <returns></returns>
		public static SelectionOptions LoadOptions()
		{
			// Storage is fetched anew on each call because loading disposes the storage it reads.
			return SelectionOptions.Load(Storage);
		}
        
		// Event Handlers
		private void OptSmartSelections_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			// Occurs after the editor has been shown (and after shortcut redefinitions have occurred).
			TransferToControls( SelectionOptions.Load( ea.Storage ) ); 
		}

		// Load/Save Options 
		private void Reload( DecoupledStorage storage ) 
		{
			TransferToControls( SelectionOptions.Load( storage ) ); 
		}

		private void OptSmartSelections_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
            // Occurs when the user Clicks OK in the Options Page.
            // This is where you transfer from controls to data elements.
			SelectionOptions options = new SelectionOptions();
			TransferFromControls(options);
			options.SaveTo(Storage);
		}

		// Put all intializations of controls on this page here
		private void OptSmartSelections_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea)
		{
			// Restoring defaults only updates the controls; nothing is saved until the page
			// commits.
			TransferToControls(SelectionOptions.Default);
		}

		private void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableControls(chkEnabled.Checked);
		}
	} // Options Page class
} // Options Page namespace
