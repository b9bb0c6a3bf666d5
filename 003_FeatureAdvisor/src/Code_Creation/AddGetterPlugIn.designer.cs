namespace Code_Creation
{
	partial class AddGetterPlugIn
	{
		public AddGetterPlugIn()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for ZenmeRix support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddSetterPlugIn));
			this.cpAddGetter = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cpAddGetter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cpAddGetter
			// 
			this.cpAddGetter.ActionHintText = "Add Getter";
			this.cpAddGetter.AutoActivate = true;
			this.cpAddGetter.AutoUndo = true;
			this.cpAddGetter.Description = "Adds a new Getter accessor to this write-only property.";
			this.cpAddGetter.NeedsSelection = false;
			this.cpAddGetter.ProviderName = "Add Getter";
			this.cpAddGetter.Register = true;
			this.cpAddGetter.SupportsAsyncMode = false;
			this.cpAddGetter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpAddGetter_Apply);
			this.cpAddGetter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpAddGetter_CheckAvailability);
			((System.ComponentModel.ISupportInitialize)(this.cpAddGetter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		private DevExpress.CodeRush.Core.CodeProvider cpAddGetter;
	}
}
