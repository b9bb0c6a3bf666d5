using System.Windows.Media;

namespace DevExpress.ZenmeRix.MefComponents
{
    /// <summary>
    /// The colours the editor's issue formats draw each kind of code issue in: errors red, warnings
    /// blue, hints light blue, design issues in three greens from light to severe, duplicate code
    /// purple and dead code grey (it is coloured as text, not squiggled).
    /// </summary>
    internal static class ClassificationColors
    {
        public static readonly Color OnTheFlyErrorIssueColor = Color.FromRgb(255, 0, 0);
        public static readonly Color OnTheFlyWarningIssueColor = Color.FromRgb(0, 0, 255);
        public static readonly Color OnTheFlyHintIssueColor = Color.FromRgb(128, 160, 255);
        public static readonly Color LightCodeSmellIssueColor = Color.FromRgb(128, 192, 128);
        public static readonly Color ModerateCodeSmellIssueColor = Color.FromRgb(64, 160, 64);
        public static readonly Color SevereCodeSmellIssueColor = Color.FromRgb(0, 100, 0);
        public static readonly Color DuplicateCodeIssueColor = Color.FromRgb(128, 0, 128);
        public static readonly Color DeadCodeCodeIssueColor = Color.FromRgb(128, 128, 128);
    }
}
