// Stand-in for the control suite's skin manager (DevExpress.ZenmeRix.Controls.Skins): only the members the
// parts call. The suite's skin files are not to be had: a skin here is its name, and controls paint as
// Windows Forms does whichever skin is chosen.
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Controls.Skins {
	/// <summary>A registered skin.</summary>
	public class SkinContainer {
		public SkinContainer(string skinName) { SkinName = skinName; }
		public string SkinName { get; private set; }
	}

	/// <summary>
	/// The skins a look and feel can take, by name: the standard ones the program names, and those a
	/// skin set registers; and whether forms are drawn with the skin too.
	/// </summary>
	public class SkinManager {
		static readonly SkinManager defaultManager = new SkinManager("Caramel", "VS2010", "Visual Studio 2013 Light", "Visual Studio 2013 Blue", "Visual Studio 2013 Dark");
		readonly List<SkinContainer> skins = new List<SkinContainer>();

		SkinManager(params string[] skinNames) {
			foreach(string name in skinNames) RegisterSkin(name);
		}
		public static SkinManager Default { get { return defaultManager; } }
		public IEnumerable<SkinContainer> Skins { get { return skins; } }
		internal void RegisterSkin(string skinName) {
			foreach(SkinContainer skin in skins)
				if(skin.SkinName == skinName) return;
			skins.Add(new SkinContainer(skinName));
		}
		public static bool AllowFormSkins { get; private set; }
		public static void EnableFormSkins() { AllowFormSkins = true; }
		public static void DisableFormSkins() { AllowFormSkins = false; }
	}
}
