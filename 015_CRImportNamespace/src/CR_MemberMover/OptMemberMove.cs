using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace CR_MemberMover {
	/// <summary>
	/// The member mover's option page (the plug-in reads its settings through
	/// LoadSettings and opens it from the menu's Configure... item): where a moved member goes in its
	/// region, whether only top-level regions are offered, and the favorite regions offered as new.
	/// </summary>
	[UserLevel(UserLevel.NewUser)]
	public class OptMemberMove : OptionsPage {
		const string STR_Section = "Settings";
		readonly CheckBox chkTopLevelRegionsOnly = new CheckBox { Text = "Show top-level regions only", AutoSize = true, Top = 8, Left = 8 };
		readonly ComboBox cmbTargetPosition = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Top = 56, Left = 8, Width = 160 };
		readonly TextBox txtFavoriteRegions = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Top = 112, Left = 8, Width = 300, Height = 120 };

		public OptMemberMove() {
			Controls.Add(chkTopLevelRegionsOnly);
			Controls.Add(new Label { Text = "Place a moved member:", AutoSize = true, Top = 36, Left = 8 });
			cmbTargetPosition.Items.AddRange(Enum.GetNames(typeof(MemberTargetPosition)));
			Controls.Add(cmbTargetPosition);
			Controls.Add(new Label { Text = "Favorite regions (one a line):", AutoSize = true, Top = 92, Left = 8 });
			Controls.Add(txtFavoriteRegions);
			PreparePage += (sender, ea) => ShowSettings(Read(ea.Storage));
			CommitChanges += (sender, ea) => Write(ea.Storage);
			RestoreDefaults += (sender, ea) => ShowSettings(new Settings { MemberTargetPosition = MemberTargetPosition.Bottom });
		}

		static Settings Read(DecoupledStorage storage) {
			Settings settings = new Settings();
			settings.ShowTopLevelRegionsOnly = storage.ReadBoolean(STR_Section, "ShowTopLevelRegionsOnly", false);
			settings.MemberTargetPosition = storage.ReadEnum(STR_Section, "MemberTargetPosition", MemberTargetPosition.Bottom);
			settings.FavoriteRegions.AddRange(storage.ReadStrings(STR_Section, "FavoriteRegions") ?? new string[0]);
			return settings;
		}
		void ShowSettings(Settings settings) {
			chkTopLevelRegionsOnly.Checked = settings.ShowTopLevelRegionsOnly;
			cmbTargetPosition.SelectedItem = settings.MemberTargetPosition.ToString();
			txtFavoriteRegions.Lines = settings.FavoriteRegions.Cast<string>().ToArray();
		}
		void Write(DecoupledStorage storage) {
			storage.WriteBoolean(STR_Section, "ShowTopLevelRegionsOnly", chkTopLevelRegionsOnly.Checked);
			if (cmbTargetPosition.SelectedItem != null)
				storage.WriteEnum(STR_Section, "MemberTargetPosition", Enum.Parse(typeof(MemberTargetPosition), (string)cmbTargetPosition.SelectedItem));
			storage.WriteStrings(STR_Section, "FavoriteRegions", txtFavoriteRegions.Lines.Select(line => line.Trim()).Where(line => line.Length > 0).ToArray());
		}

		/// <summary>Reads the stored settings into the plug-in's.</summary>
		public static void LoadSettings(Settings settings) {
			using (DecoupledStorage storage = Storage) {
				Settings stored = Read(storage);
				settings.ShowTopLevelRegionsOnly = stored.ShowTopLevelRegionsOnly;
				settings.MemberTargetPosition = stored.MemberTargetPosition;
				settings.FavoriteRegions.Clear();
				foreach (string region in stored.FavoriteRegions)
					settings.FavoriteRegions.Add(region);
			}
		}

		public static string GetCategory() {
			return "Editor\\Code Modification";
		}
		public static string GetPageName() {
			return "Move To Region";
		}
		public static DecoupledStorage Storage {
			get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		public override string Category {
			get { return GetCategory(); }
		}
		public override string PageName {
			get { return GetPageName(); }
		}
		public static string FullPath {
			get { return GetCategory() + "\\" + GetPageName(); }
		}
		public static void Show() {
			CodeRush.Command.Execute("Options", FullPath);
		}
	}
}
