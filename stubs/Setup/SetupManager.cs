// Stand-in for the product's setup manager, which reads the licence that the maker's installer and
// licence server grant; neither can be had here. It grants nothing: the product runs unlicensed
// (Free, which loads none of its features), no trial or preview runs, no product is licensed, and
// no key, setting, date or call changes that.
namespace DevExpress.CodeRush.Platform.Setup {
	public class SetupManager {
		static readonly SetupManager defaultManager = new SetupManager();

		public static SetupManager Default {
			get { return defaultManager; }
		}

		public LicenseType GetLicenseType() {
			return LicenseType.Free;
		}
		public TrialStatus GetTrialStatus() {
			return TrialStatus.Expired;
		}
		public PreviewStatus GetPreviewStatus() {
			return PreviewStatus.Expired;
		}
		/// <summary>The products the licence covers, comma-separated: none.</summary>
		public string GetLicensedProducts() {
			return string.Empty;
		}
		/// <summary>Whether the licence covers the latest version: no licence covers any.</summary>
		public bool CanUpdateToLatestVersion() {
			return false;
		}

		/// <summary>Asks the maker's setup for a trial, which isn't here: none starts.</summary>
		public static void ContinueTrial(bool canSendData) {
		}
		/// <summary>Asks the maker's setup to register the product, which isn't here: nothing is registered.</summary>
		public static void Register(bool canSendData) {
		}
	}
}
