/*
 * Holds the single on/off switch for member icons and imports its value from a settings store.
 * MemberIconOptions stores Enabled under the "Editor\Painting" category on the "Member Icons"
 * page. It also exposes Enabled as Status through IQuickOptionDisable.
 * CRCMemberIconsImportProvider reads one boolean from the settings, writes it into the options
 * fetched for the "Neutral" key and saves them under that same key.
 */
namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons.Options
{
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq.Expressions;
	using DevExpress.CodeRush.Platform.Options;

	[OptionsContainer(CategoryName, PageName, ContainerType.Folder)]
	[Export(typeof(IQuickOptionDisable))]
	public sealed class MemberIconOptions : OptionsContainer, IQuickOptionDisable
	{
		internal const string CategoryName = "Editor\\Painting";
		internal const string PageName = "Member Icons";

		/// <summary>
		/// Sets Enabled and returns this same instance, not a new container.
		/// </summary>
		public OptionsContainer ChangeStatus(bool newStatus)
		{
			Enabled = newStatus;
			return this;
		}

		/// <summary>
		/// Defaults to false for the "Neutral" key, so icons stay off until enabled.
		/// </summary>
		[Option, OptionDefaultValue(false, "Neutral")]
		public bool Enabled
		{
			get { return GetProperty(() => Enabled); }
			set { SetProperty(() => Enabled, value); }
		}

		public string OptionName { get { return PageName; } }
		public bool Status { get { return Enabled; } }
	}

	[Export(typeof(ICRCSettingsImportProvider))]
	public class CRCMemberIconsImportProvider : CRCSettingsImportProvider
	{
		private const string STR_MemberIcons = "Member Icons";

		public override string DisplayName { get { return STR_MemberIcons; } }

		public override IEnumerable<string> CRCSettingsParts(string settingsRoot)
		{
			// This relative path joins the category and page names of MemberIconOptions with
			// ".xml".
			yield return @"Editor\Painting\Member Icons.xml";
		}

		public override string Group { get { return "Visual Features"; } }

		internal static string EnabledOption { get { return CRCSettingsExt.Combine(STR_MemberIcons, CRCOptionLanguages.Neutral, "Preferences", "Enabled"); } }

		public override void Import(ICRCSettings settings, IOptionsStorageService optionsService)
		{
			// Reading and saving both use "Neutral", the key that Enabled's default is declared
			// for, so the imported value replaces that one.
			MemberIconOptions options = optionsService.GetOptions<MemberIconOptions>("Neutral");
			options.Enabled = settings.GetBoolean(EnabledOption, null);
			optionsService.SaveOptions(options, "Neutral");
		}

	}
}
