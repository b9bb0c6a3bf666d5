/*
 * Maps issue types, metric types and code smells to colors. Issue types get CodeRush on-the-fly
 * marker colors, or red when no case matches. Metrics get fixed colors, with dark gray as the
 * default. A smell blends a steel blue base into the indicator margin background, weighted by the
 * smell's score.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.TextMarkers;

namespace CR_CodeIssueUI {
	public static class IssueColors {
        private static Color _SmellColor = Color.SteelBlue;
		public static Color GetCodeIssueColor(CodeIssue issue) {
			// Looks up the color by the issue's Type, so issue must not be null.
			return GetCodeIssueColor(issue.Type);
		}

        public static Color GetCodeIssueColor(CodeIssueType issueType)
        {
            if (issueType == CodeIssueType.Error)
                return CRTextMarkerColors.OnTheFlyErrorIssueColor;
            if (issueType == CodeIssueType.Warning)
                return CRTextMarkerColors.OnTheFlyWarningIssueColor;
            if (issueType == CodeIssueType.Hint)
                return CRTextMarkerColors.OnTheFlyHintIssueColor;
            if (issueType == CodeIssueType.Hint)
                return Color.DarkGray;
            if (issueType == CodeIssueType.CodeSmell)
                return CRTextMarkerColors.LightCodeSmellIssueColor;
            if (issueType == CodeIssueType.DuplicateCode)
                return CRTextMarkerColors.DuplicateCodeIssueColor;
            // Any type not matched above, such as CodeIssueType.Unknown, falls through to red.
            return Color.Red;
        }

        public static Color GetMetricColor(MetricType metricType)
        {
            // Each metric type listed gets its own fixed color. Any metric type not listed shares
            // dark gray with CyclomaticComplexity.
            switch (metricType)
            {
                case MetricType.CyclomaticComplexity: return Color.DarkGray;
                case MetricType.SourceLinesCount: return Color.FromArgb(0xFF, 0x99, 0xCC);
                case MetricType.MethodsCount: return Color.FromArgb(0x27, 0xAF, 0x99);
                case MetricType.ClassesCount: return Color.FromArgb(0x56, 0x6C, 0xCF);
                default: return Color.DarkGray;
            }
        }

        public static Color GetSmellColor(CodeSmell smell)
        {
            // The score is rounded and cast to byte to serve as the blend amount. It has to lie
            // within 0–255 for the cast to keep its value.
            return CodeRush.Color.Blend(IssueColors._SmellColor, CodeRush.VSSettings.IndicatorMargin.BackgroundColor, (byte)Math.Round(smell.Score));
        }
	}
}
