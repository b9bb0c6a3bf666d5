using System.Drawing;

namespace DevExpress.CodeRush.TextMarkers {
	/// <summary>
	/// The RGB colours of the issue markers, shared by the editor's marker types and the issue
	/// painters so that a marker and its list entry look alike. Each marker type also names a
	/// palette index (red for errors, blue for warnings and hints, dark green for design issues,
	/// purple for duplicates); these colours match it, and those sharing an index differ.
	/// </summary>
	public static class CRTextMarkerColors {
		public static readonly Color OnTheFlyErrorIssueColor = Color.FromArgb(255, 0, 0);
		public static readonly Color OnTheFlyWarningIssueColor = Color.FromArgb(0, 0, 255);
		public static readonly Color OnTheFlyHintIssueColor = Color.FromArgb(128, 160, 255);
		public static readonly Color LightCodeSmellIssueColor = Color.FromArgb(128, 192, 128);
		public static readonly Color ModerateCodeSmellIssueColor = Color.FromArgb(64, 160, 64);
		public static readonly Color SevereCodeSmellIssueColor = Color.FromArgb(0, 100, 0);
		public static readonly Color DuplicateCodeIssueColor = Color.FromArgb(128, 0, 128);
	}
}
