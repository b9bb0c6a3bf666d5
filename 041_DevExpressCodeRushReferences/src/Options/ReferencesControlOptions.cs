using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.References.ViewModels;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.References.Options {
	/// <summary>
	/// The references window's options: the scope groups its sessions show, where their preview stands, and whether
	/// places another feature hands it (out of source) are shown without a scope filter. The sessions' options are
	/// read from the stored ones when loaded and written back when saved.
	/// </summary>
	[OptionsContainer("IDE", "References Window")]
	public class ReferencesControlOptions : OptionsContainer {
		[Option, OptionDefaultValue(true)] public bool ShowProject { get; set; } = true;
		[Option, OptionDefaultValue(false)] public bool ShowFolder { get; set; }
		[Option, OptionDefaultValue(true)] public bool ShowFile { get; set; } = true;
		[Option, OptionDefaultValue(false)] public bool ShowNamespace { get; set; }
		[Option, OptionDefaultValue(true)] public bool ShowClass { get; set; } = true;
		[Option, OptionDefaultValue(true)] public bool ShowMember { get; set; } = true;
		[Option, OptionDefaultValue(PreviewAlignment.Bottom)] public PreviewAlignment PreviewAlignment { get; set; } = PreviewAlignment.Bottom;
		[Option, OptionDefaultValue(true)] public bool UseScopeFilterForOutSource { get; set; } = true;

		public SessionsOptions Sessions { get; private set; } = new SessionsOptions();

		public static ReferencesControlOptions LoadFrom(IOptionsStorageService storage) {
			ReferencesControlOptions options = storage?.GetOptions<ReferencesControlOptions>() ?? new ReferencesControlOptions();
			options.Sessions = new SessionsOptions {
				ScopeFilter = new ScopeFilterOptions {
					ShowProject = options.ShowProject, ShowFolder = options.ShowFolder, ShowFile = options.ShowFile,
					ShowNamespace = options.ShowNamespace, ShowClass = options.ShowClass, ShowMember = options.ShowMember
				},
				Preview = new PreviewOptions { PreviewAlignment = options.PreviewAlignment }
			};
			return options;
		}
		public void SaveTo(IOptionsStorageService storage) {
			ScopeFilterOptions filter = Sessions.ScopeFilter;
			ShowProject = filter.ShowProject;
			ShowFolder = filter.ShowFolder;
			ShowFile = filter.ShowFile;
			ShowNamespace = filter.ShowNamespace;
			ShowClass = filter.ShowClass;
			ShowMember = filter.ShowMember;
			PreviewAlignment = Sessions.Preview.PreviewAlignment;
			storage?.SaveOptions(this);
		}
	}

	/// <summary>The references window's options as the engine reads them (loaded once, again after they are saved).</summary>
	[Export(typeof(ReferencesControlOptionsProvider))]
	public class ReferencesControlOptionsProvider {
		ReferencesControlOptions options;
		bool listening;

		[Import(AllowDefault = true)]
		public IOptionsStorageService OptionsStorage { get; set; }

		public ReferencesControlOptions Options {
			get {
				if (options == null) {
					options = ReferencesControlOptions.LoadFrom(OptionsStorage);
					if (OptionsStorage != null && !listening) {
						listening = true;
						OptionsStorage.OptionsChanged += (s, e) => { if (e.Contains<ReferencesControlOptions>()) options = null; };
					}
				}
				return options;
			}
		}
	}
}
