using DevExpress.CodeRush.Platform.Setup;

namespace DevExpress.CodeRush.Foundation.Support {
	/// <summary>
	/// The report of an issue to the product's support. It tells the product's version, the licence
	/// and the IDE's version, which the package hands in once it has loaded.
	/// </summary>
	public class ReportAnIssueAction {
		/// <summary>What a report tells of this installation; empty until the package has loaded.</summary>
		public static string Link { get; private set; } = string.Empty;

		public static void InitLink(LicenseType licenseType, string hostVersion) {
			Link = string.Format("product=CodeRush&version={0}&license={1}&ide={2}",
				new DefaultCodeRushVersionService().GetRealVersion(), licenseType, hostVersion);
		}
	}
}
