// Stand-in for the control suite's bonus skin set (DevExpress.ZenmeRix.Controls.UserSkins). Its skin files
// are not to be had, so the set registers no skin of its own.
namespace DevExpress.ZenmeRix.Controls.UserSkins {
	public static class BonusSkins {
		static readonly string[] skinNames = new string[0];
		/// <summary>Adds the set's skins to the skins a look and feel can take.</summary>
		public static void Register() {
			foreach(string name in skinNames)
				Skins.SkinManager.Default.RegisterSkin(name);
		}
	}
}
