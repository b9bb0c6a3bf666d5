using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace Refactor_IntroduceParameterObject {
	/// <summary>
	/// Options page for the introduce-parameter-object refactoring (no file held it; written like OptWidenScope from its
	/// callers): whether the new type is nested, its access level and whether it is a class or a struct.
	/// </summary>
	public class OptIntroduceParameterObject: OptionsPage {
		private System.ComponentModel.Container components = null;
		private Label lblNest;
		private CheckEdit rbNestAlways;
		private CheckEdit rbNestAccordingVisibility;
		private Label lblAccess;
		private CheckEdit rbPrivate;
		private CheckEdit rbPublic;
		private Label lblType;
		private CheckEdit rbClass;
		private CheckEdit rbStruct;
		public OptIntroduceParameterObject() {
			InitializeComponent();
		}
		public static string GetCategory() {
			return @"Editor\Refactoring";
		}
		public static string GetPageName() {
			return "Introduce Parameter Object";
		}
		public static DecoupledStorage Storage {
			get { return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		public override string Category {
			get { return OptIntroduceParameterObject.GetCategory(); }
		}
		public override string PageName {
			get { return OptIntroduceParameterObject.GetPageName(); }
		}
		private static Label NewLabel(string name, string text, int top, int tabIndex) {
			Label label = new Label();
			label.AutoSize = true;
			label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			label.Location = new System.Drawing.Point(8, top);
			label.Name = name;
			label.TabIndex = tabIndex;
			label.Text = text;
			return label;
		}
		private static CheckEdit NewRadio(string name, string caption, int group, int top, int tabIndex) {
			CheckEdit radio = new CheckEdit();
			((System.ComponentModel.ISupportInitialize)(radio.Properties)).BeginInit();
			radio.Location = new System.Drawing.Point(24, top);
			radio.Name = name;
			radio.Properties.Caption = caption;
			radio.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			radio.Properties.RadioGroupIndex = group;
			radio.Size = new System.Drawing.Size(472, 18);
			radio.TabIndex = tabIndex;
			((System.ComponentModel.ISupportInitialize)(radio.Properties)).EndInit();
			return radio;
		}
		private void InitializeComponent() {
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			this.lblNest = NewLabel("lblNest", "Nest the new type in the method's type:", 8, 0);
			this.rbNestAlways = NewRadio("rbNestAlways", "Always", 1, 28, 1);
			this.rbNestAccordingVisibility = NewRadio("rbNestAccordingVisibility", "When the method's visibility allows it", 1, 48, 2);
			this.lblAccess = NewLabel("lblAccess", "Access of the new type:", 76, 3);
			this.rbPrivate = NewRadio("rbPrivate", "Private", 2, 96, 4);
			this.rbPublic = NewRadio("rbPublic", "Public", 2, 116, 5);
			this.lblType = NewLabel("lblType", "Declare the new type as:", 144, 6);
			this.rbClass = NewRadio("rbClass", "Class", 3, 164, 7);
			this.rbStruct = NewRadio("rbStruct", "Struct", 3, 184, 8);
			this.Controls.AddRange(new Control[] { this.rbStruct, this.rbClass, this.lblType, this.rbPublic, this.rbPrivate, this.lblAccess,
				this.rbNestAccordingVisibility, this.rbNestAlways, this.lblNest });
			this.Name = "OptIntroduceParameterObject";
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptIntroduceParameterObject_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptIntroduceParameterObject_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptIntroduceParameterObject_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		protected override void Dispose(bool disposing) {
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
			TransferOptionsToUI(LoadOptions(ea.Storage));
		}
		private void TransferOptionsToUI(IntroduceParameterObjectOptions options) {
			if (options == null)
				throw new ArgumentNullException("options");
			if (options.NestParameterObject == NestParameterObject.Always)
				rbNestAlways.Checked = true;
			else
				rbNestAccordingVisibility.Checked = true;
			if (options.ParameterObjectAccess == ParameterObjectAccess.Public)
				rbPublic.Checked = true;
			else
				rbPrivate.Checked = true;
			if (options.ParameterObjectType == ParameterObjectType.Class)
				rbClass.Checked = true;
			else
				rbStruct.Checked = true;
		}
		private IntroduceParameterObjectOptions GetOptionsFromUI() {
			IntroduceParameterObjectOptions options = new IntroduceParameterObjectOptions();
			options.NestParameterObject = rbNestAlways.Checked ? NestParameterObject.Always : NestParameterObject.AccordingVisibility;
			options.ParameterObjectAccess = rbPublic.Checked ? ParameterObjectAccess.Public : ParameterObjectAccess.Private;
			options.ParameterObjectType = rbClass.Checked ? ParameterObjectType.Class : ParameterObjectType.Struct;
			return options;
		}
		private static IntroduceParameterObjectOptions LoadOptions(DecoupledStorage storage) {
			if (storage == null)
				throw new ArgumentNullException("storage");
			return IntroduceParameterObjectOptions.LoadFrom(storage);
		}
		public static IntroduceParameterObjectOptions LoadOptions() {
			using (DecoupledStorage storage = Storage) {
				return LoadOptions(storage);
			}
		}
		private void OptIntroduceParameterObject_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
			TransferOptionsToUI(LoadOptions(ea.Storage));
		}
		private void OptIntroduceParameterObject_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
			GetOptionsFromUI().Save(ea.Storage);
		}
		private void OptIntroduceParameterObject_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			TransferOptionsToUI(IntroduceParameterObjectOptions.Default);
		}
	}
}
