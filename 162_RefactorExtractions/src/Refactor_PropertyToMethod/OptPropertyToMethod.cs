using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace Refactor_PropertyToMethod
{
	/// <summary>
	/// Options page of Property to Method(s), stored under Editor\Refactoring: where the new methods
	/// go, their visibility and name prefixes, and whether the property is removed. It is written
	/// from its callers (the plug-in loads the stored options through
	/// LoadOptions and reloads them when this page changes; PropertyToMethodOptions reads and writes
	/// the storage).
	/// </summary>
	public class OptPropertyToMethod : OptionsPage
	{
		static readonly MemberPosition[] Positions = { MemberPosition.TreeOrder, MemberPosition.InsertAfterEndOfSource, MemberPosition.TargetPicker };
		static readonly string[] PositionTexts = { "Above the property", "Below the property", "Where I pick (target picker)" };

		private Label lblPosition;
		private ComboBox cbPosition;
		private Label lblGetterVisibility;
		private ComboBox cbGetterVisibility;
		private Label lblSetterVisibility;
		private ComboBox cbSetterVisibility;
		private Label lblGetterPrefix;
		private TextBox txtGetterPrefix;
		private Label lblSetterPrefix;
		private TextBox txtSetterPrefix;
		private CheckBox chkRemoveSourceProperty;

		public OptPropertyToMethod()
		{
			InitializeComponent();
		}

		public static string GetCategory()
		{
			return @"Editor\Refactoring";
		}
		public static string GetPageName()
		{
			return "Property to Method(s)";
		}
		public static DecoupledStorage Storage
		{
			get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		public override string Category
		{
			get { return GetCategory(); }
		}
		public override string PageName
		{
			get { return GetPageName(); }
		}

		/// <summary>The stored options (the defaults for keys not stored).</summary>
		public static PropertyToMethodOptions LoadOptions()
		{
			using (DecoupledStorage storage = Storage)
				return PropertyToMethodOptions.LoadFrom(storage);
		}

		static Label NewLabel(string text, int top)
		{
			Label label = new Label();
			label.Location = new System.Drawing.Point(12, top);
			label.Size = new System.Drawing.Size(160, 16);
			label.Text = text;
			return label;
		}
		static ComboBox NewComboBox(int top, object[] items)
		{
			ComboBox comboBox = new ComboBox();
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox.Location = new System.Drawing.Point(180, top);
			comboBox.Size = new System.Drawing.Size(220, 21);
			comboBox.Items.AddRange(items);
			return comboBox;
		}
		static TextBox NewTextBox(int top)
		{
			TextBox textBox = new TextBox();
			textBox.Location = new System.Drawing.Point(180, top);
			textBox.Size = new System.Drawing.Size(220, 20);
			return textBox;
		}

		private void InitializeComponent()
		{
			object[] visibilities = Array.ConvertAll((MethodVisibility[])Enum.GetValues(typeof(MethodVisibility)), v => (object)v);
			SuspendLayout();
			lblPosition = NewLabel("Place the new methods:", 12);
			cbPosition = NewComboBox(10, PositionTexts);
			lblGetterVisibility = NewLabel("Getter method's visibility:", 42);
			cbGetterVisibility = NewComboBox(40, visibilities);
			lblSetterVisibility = NewLabel("Setter method's visibility:", 72);
			cbSetterVisibility = NewComboBox(70, visibilities);
			lblGetterPrefix = NewLabel("Getter method's prefix:", 102);
			txtGetterPrefix = NewTextBox(100);
			lblSetterPrefix = NewLabel("Setter method's prefix:", 132);
			txtSetterPrefix = NewTextBox(130);
			chkRemoveSourceProperty = new CheckBox();
			chkRemoveSourceProperty.Location = new System.Drawing.Point(12, 162);
			chkRemoveSourceProperty.Size = new System.Drawing.Size(388, 20);
			chkRemoveSourceProperty.Text = "Remove the property";
			Controls.AddRange(new Control[] { lblPosition, cbPosition, lblGetterVisibility, cbGetterVisibility, lblSetterVisibility, cbSetterVisibility,
				lblGetterPrefix, txtGetterPrefix, lblSetterPrefix, txtSetterPrefix, chkRemoveSourceProperty });
			Name = "OptPropertyToMethod";
			PreparePage += new OptionsPage.PreparePageEventHandler(OnPreparePage);
			RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(OnRestoreDefaults);
			CommitChanges += new OptionsPage.CommitChangesEventHandler(OnCommitChanges);
			ResumeLayout(false);
		}

		private void TransferToControls(PropertyToMethodOptions options)
		{
			cbPosition.SelectedIndex = Math.Max(0, Array.IndexOf(Positions, options.MethodsPosition));
			cbGetterVisibility.SelectedItem = options.GetterMethodVisibility;
			cbSetterVisibility.SelectedItem = options.SetterMethodVisibility;
			txtGetterPrefix.Text = options.GetterMethodPrefix;
			txtSetterPrefix.Text = options.SetterMethodPrefix;
			chkRemoveSourceProperty.Checked = options.RemoveSourceProperty;
		}
		private void OnPreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			TransferToControls(PropertyToMethodOptions.LoadFrom(ea.Storage));
		}
		private void OnRestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			TransferToControls(PropertyToMethodOptions.Default);
		}
		private void OnCommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			PropertyToMethodOptions options = new PropertyToMethodOptions();
			options.MethodsPosition = Positions[Math.Max(0, cbPosition.SelectedIndex)];
			options.GetterMethodVisibility = (MethodVisibility)cbGetterVisibility.SelectedItem;
			options.SetterMethodVisibility = (MethodVisibility)cbSetterVisibility.SelectedItem;
			options.GetterMethodPrefix = txtGetterPrefix.Text;
			options.SetterMethodPrefix = txtSetterPrefix.Text;
			options.RemoveSourceProperty = chkRemoveSourceProperty.Checked;
			using (DecoupledStorage storage = ea.Storage)
				options.Save(storage);
		}
	}
}
