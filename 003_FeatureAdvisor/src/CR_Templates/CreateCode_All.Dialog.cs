/*
 * A small dialog that lets the user attach a mnemonic to a type name. Each edit of the mnemonic is
 * looked up in the lists passed to the constructor, and a match turns the box red and relabels the
 * accept button Replace. An empty mnemonic disables that button instead. Whenever the form gains
 * focus, a hint built from the mnemonic and type name is requested and shown near the form, and it
 * is hidden again when the form loses focus.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_Templates
{
	public class FrmAddCustomTypeEntry : DevExpress.CodeRush.PlugInCore.ZenmeRixForm
	{
		/// <summary>
		/// Gap in pixels between the form and the hint, used both horizontally and vertically.
		/// </summary>
		const int	INT_HintVertAndHorzOffset = 20;
		
	#region Controls
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnNewItem;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
		private System.Windows.Forms.Label lblTemplateName;
		private System.Windows.Forms.Label lblTypeName;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit tbShortcut;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;
		private DevExpress.CodeRush.PlugInCore.BigHint bhUseTypeInTemplates;
		#endregion

		/// <summary>
		/// Lists searched for a mnemonic already in use; only the constructor taking a collection
		/// sets it.
		/// </summary>
		DynamicListCollection	_ExistingLists;
		/// <summary>
		/// Hint granted by the last ShowHint call; null before that or when the request yields
		/// none.
		/// </summary>
		private MessageHintBase	_Hint;

		public FrmAddCustomTypeEntry(DynamicListCollection existingLists) : this()
		{
			this._ExistingLists = existingLists;
		}

		/// <summary>
		/// Placeholders {0} and {1} both receive the mnemonic and {2} the type name, filled in by
		/// ShowHint.
		/// </summary>
		private string STR_BigHintText = "This dialog lets you quickly associate a mnemonic with this type for use in templates. You'll be able to use this mnemonic with all the standard declaration verbs, like \"m\", \"f\", and \"p\". \r\n\r\nFor example, if your mnemonic was \"{0}\", you would be able to use the m{1} template to declare a method that returns a {2}.";

		public FrmAddCustomTypeEntry() : base()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAddCustomTypeEntry));
			this.tbShortcut = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.btnNewItem = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.lblTemplateName = new System.Windows.Forms.Label();
			this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.lblTypeName = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.bhUseTypeInTemplates = new DevExpress.CodeRush.PlugInCore.BigHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.tbShortcut.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bhUseTypeInTemplates)).BeginInit();
			this.SuspendLayout();
			// 
			// tbShortcut
			// 
			this.tbShortcut.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tbShortcut.EditValue = "";
			this.tbShortcut.Location = new System.Drawing.Point(72, 30);
			this.tbShortcut.Name = "tbShortcut";
			this.tbShortcut.Size = new System.Drawing.Size(62, 20);
			this.tbShortcut.TabIndex = 1;
			this.toolTip1.SetToolTip(this.tbShortcut, "Enter a short mnemonic to associate with this type.");
			this.tbShortcut.EditValueChanged += new System.EventHandler(this.tbShortcut_EditValueChanged);
			// 
			// btnNewItem
			// 
			this.btnNewItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNewItem.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnNewItem.Location = new System.Drawing.Point(147, 28);
			this.btnNewItem.Name = "btnNewItem";
			this.btnNewItem.Size = new System.Drawing.Size(75, 25);
			this.btnNewItem.TabIndex = 2;
			this.btnNewItem.Text = "&Add";
			// 
			// lblTemplateName
			// 
			this.lblTemplateName.AutoSize = true;
			this.lblTemplateName.Location = new System.Drawing.Point(4, 33);
			this.lblTemplateName.Name = "lblTemplateName";
			this.lblTemplateName.Size = new System.Drawing.Size(58, 13);
			this.lblTemplateName.TabIndex = 0;
			this.lblTemplateName.Text = "Mnemonic:";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(383, 30);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 25);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.TabStop = false;
			this.btnCancel.Text = "Cancel";
			// 
			// lblTypeName
			// 
			this.lblTypeName.AutoSize = true;
			this.lblTypeName.Location = new System.Drawing.Point(4, 5);
			this.lblTypeName.Name = "lblTypeName";
			this.lblTypeName.Size = new System.Drawing.Size(134, 13);
			this.lblTypeName.TabIndex = 6;
			this.lblTypeName.Text = "(full type name goes here)";
			// 
			// bhUseTypeInTemplates
			// 
			this.bhUseTypeInTemplates.Color = System.Drawing.Color.DarkGray;
			this.bhUseTypeInTemplates.DisplayLimit = 5;
			this.bhUseTypeInTemplates.Feature = "Templates";
			this.bhUseTypeInTemplates.IsSingleton = false;
			this.bhUseTypeInTemplates.OptionsPath = null;
			this.bhUseTypeInTemplates.ResetDisplayCountOnStartup = false;
			this.bhUseTypeInTemplates.Text = resources.GetString("bhUseTypeInTemplates.Text");
			this.bhUseTypeInTemplates.Title = "Use Type in Templates";
			this.bhUseTypeInTemplates.UserGuidePage = null;
			// 
			// FrmAddCustomTypeEntry
			// 
			this.AcceptButton = this.btnNewItem;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(228, 55);
			this.Controls.Add(this.lblTypeName);
			this.Controls.Add(this.lblTemplateName);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.tbShortcut);
			this.Controls.Add(this.btnNewItem);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmAddCustomTypeEntry";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = " Use Type in Templates";
			this.Activated += new System.EventHandler(this.FrmAddCustomTypeEntry_Activated);
			this.Deactivate += new System.EventHandler(this.FrmAddCustomTypeEntry_Deactivate);
			((System.ComponentModel.ISupportInitialize)(this.tbShortcut.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bhUseTypeInTemplates)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// With Top 300 and a hint 100 high, 300-100-20 = 180 &gt; 0, so the hint sits at Left+20,
		/// 180 above the form; with Top 50 the result is -70, so it goes 20 pixels below Bottom.
		/// </summary>
		Point GetHintLocation()
		{
			if (_Hint == null)
				return Point.Empty;
				
			if (Top - _Hint.Height - INT_HintVertAndHorzOffset > 0)
				return new Point(Left + INT_HintVertAndHorzOffset, Top - _Hint.Height - INT_HintVertAndHorzOffset);
			return new Point(Left + INT_HintVertAndHorzOffset, Bottom + INT_HintVertAndHorzOffset);
		}

		public void ShowHint()		
		{
			// The text is rebuilt on each activation so it shows the current mnemonic.
			bhUseTypeInTemplates.Text = string.Format(STR_BigHintText, tbShortcut.Text, tbShortcut.Text, lblTypeName.Text);
			_Hint = DevExpress.CodeRush.Core.CodeRush.BigHint.RequestHint(bhUseTypeInTemplates);
			if (_Hint == null)
				return;
			Point hintLocation = GetHintLocation();
			_Hint.ShowAt(hintLocation);
        }

        public void HideHint()
        {
            if (_Hint != null)
                _Hint.Hide();
        }
 		
		private void tbShortcut_EditValueChanged(object sender, System.EventArgs e)
		{
			bool isDupe = false;
			string shortcut = tbShortcut.Text;
			string toolTip = "Enter a short mnemonic to associate with this type.";
			if (shortcut != string.Empty)
			{
				btnNewItem.Enabled = true;

				// The search stops at the first list holding the mnemonic, so the tooltip names
				// only that list.
				foreach(DynamicList list in _ExistingLists)
				{
					DynamicEntry entry = list.GetEntry(shortcut);
					if (entry != null)
					{						
						toolTip = string.Format("This mnemonic ({0} = {2}) is already defined in the \"{1}\" list.", shortcut, list.DisplayName, entry.ExpansionText);
						isDupe = true;
						break;
					}
				}
				
				tbShortcut.ToolTip = toolTip;
					
				if (isDupe)
				{
					tbShortcut.BackColor = Color.LavenderBlush;
					tbShortcut.ForeColor = Color.DarkRed;
					btnNewItem.Text = "&Replace";		
				}
				else
				{
					tbShortcut.BackColor = SystemColors.Window;
					tbShortcut.ForeColor = SystemColors.WindowText;
					btnNewItem.Text = "&Add";		
				}
			}
			else
				btnNewItem.Enabled = false;
		}

		private void FrmAddCustomTypeEntry_Activated(object sender, System.EventArgs e)
		{
			ShowHint();
		}

		private void FrmAddCustomTypeEntry_Deactivate(object sender, System.EventArgs e)
		{
			HideHint();	
		}
 
		#region Public Get Properties
		public string TypeName
		{
			get
			{
				return lblTypeName.Text;
			}
			set
			{
				// Delta is the non-client width, meaning borders, taken before the label resizes.
				int Delta	= Width - ClientRectangle.Width;
				lblTypeName.Text = value;
				
				// With label Left 4, label width 200 and Delta 6, this gives 214; the form only
				// widens and never shrinks.
				int proposedWidth = lblTypeName.Width + lblTypeName.Left * 2 + Delta;
				
				if (proposedWidth > Width)
					Width = proposedWidth;
			}
		}
		public string	Shortcut
		{
			get{return tbShortcut.Text;}
			set{tbShortcut.Text = value;}
		}
		public int		DistanceToEditPoint
        {
			get
			{
				// Half the non-client width is taken as the left border, plus 2. For example, with
				// Left 72, Width 234 and client width 228, this gives 72+3+2 = 77.
				return tbShortcut.Left + (Width - ClientRectangle.Width) / 2 + 2;
			}
		}
		#endregion
	}
}
