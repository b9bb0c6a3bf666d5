using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons.Options {
	/// <summary>The member icon options as stored, read once and again after a save changes them.</summary>
	[Export(typeof(MemberIconOptionsProvider))]
	sealed class MemberIconOptionsProvider {
		MemberIconOptions options;

		[Import]
		public IOptionsStorageService OptionsService { get; set; }

		public MemberIconOptions Options {
			get {
				if (options == null) {
					options = OptionsService.GetOptions<MemberIconOptions>(CRCOptionLanguages.Neutral);
					OptionsService.OptionsChanged -= ehOptionsChanged;
					OptionsService.OptionsChanged += ehOptionsChanged;
				}
				return options;
			}
		}

		void ehOptionsChanged(object sender, OptionsChangedEventArgs e) {
			MemberIconOptions saved = e.Get<MemberIconOptions>();
			if (saved != null)
				options = saved;
		}

		public void Save() {
			OptionsService.SaveOptions(Options, CRCOptionLanguages.Neutral);
		}
	}
}
