using System;
using System.ComponentModel;

namespace CR_DecompilerUI
{
	partial class DecompilerToolWindow
	{
		#region Constructors (1) 

		public DecompilerToolWindow()
		{
			InitializeComponent();
		}

		#endregion Constructors 

		#region Methods (2) 

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DecompilerToolWindow));
			this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
			this.decompilerUIControl = new CR_DecompilerUI.DecompilerUIControl();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// decompilerUIControl
			// 
			this.decompilerUIControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.decompilerUIControl.LanguageID = DevExpress.CodeRush.StructuralParser.ParserLanguageID.None;
			this.decompilerUIControl.Location = new System.Drawing.Point(0, 0);
			this.decompilerUIControl.Name = "decompilerUIControl";
			this.decompilerUIControl.Size = new System.Drawing.Size(571, 436);
			this.decompilerUIControl.TabIndex = 0;
			// 
			// DecompilerToolWindow
			// 
			this.AccessibleName = "";
			this.Controls.Add(this.decompilerUIControl);
			this.ImageIndex = ((DevExpress.CodeRush.Core.IntSerializedObject)(resources.GetObject("$this.ImageIndex")));
			this.Name = "DecompilerToolWindow";
			this.Size = new System.Drawing.Size(571, 436);
			this.WindowShow += new System.EventHandler(this.DecompilerToolWindow_WindowShow);
			this.WindowClose += new System.EventHandler(this.DecompilerToolWindow_WindowClose);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion Methods 
	}
}
