using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.Foundation.CoreSettings {
	/// <summary>The engine's own settings, for every language.</summary>
	[OptionsContainer(CategoryName, PageName, ContainerType.Universal)]
	public class CoreSettingsOptions : OptionsContainer {
		public const string CategoryName = "Core";
		public const string PageName = "Settings";

		/// <summary>Whether the shortcuts of the engine's actions are written to the IDE's commands too.</summary>
		[Option]
		[OptionDefaultValue(true)]
		public bool SyncHostCommandShortcuts { get; set; }
	}
}
