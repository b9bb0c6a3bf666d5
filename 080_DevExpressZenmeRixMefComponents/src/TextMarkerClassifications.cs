/*
 * Declares the names of the issue classifications and registers them with the editor through MEF,
 * then maps marker kinds and marker names onto those classifications. Each issue kind is exported
 * twice under the same string, once as an error type and once as a classification type, and the
 * error types form a single chain through their Order attributes. Squiggle mapping covers hint,
 * warning, error, the three design-issue levels and duplicate code, while dead code goes through
 * the text classification mapping instead.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.TextMarkers;
using Microsoft.VisualStudio.Text.Adornments;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.MefComponents
{
    /// <summary>
    /// Static holder; its static constructor runs before any lookup method first executes, so the
    /// dictionaries exist by the time they are read.
    /// </summary>
    internal static class TextMarkerClassifications
    {
        /// <summary>
        /// Marker and issue constants come in pairs with identical strings. Each string must also
        /// match the Name attributes here and in the format definitions, because the editor links
        /// error types, classification types and formats by name.
        /// </summary>
        internal const string OnTheFlyHintMarkerType = "CR - Hint";
        internal const string OnTheFlyHintIssueType = "CR - Hint";

        internal const string OnTheFlyErrorMarkerType = "CR - Error";
        internal const string OnTheFlyErrorIssueType = "CR - Error";

        internal const string OnTheFlyWarningMarkerType = "CR - Warning";
        internal const string OnTheFlyWarningIssueType = "CR - Warning";

        internal const string LightCodeSmellIssueMarkerType = "CR - Design Issue (light)";
        internal const string LightCodeSmellIssueType = "CR - Design Issue (light)";

        internal const string ModerateCodeSmellIssueMarkerType = "CR - Design Issue (moderate)";
        internal const string ModerateCodeSmellIssueType = "CR - Design Issue (moderate)";

        internal const string SevereCodeSmellIssueMarkerType = "CR - Design Issue (severe)";
        internal const string SevereCodeSmellIssueType = "CR - Design Issue (severe)";

        internal const string DuplicateCodeIssueMarkerType = "CR - Duplicate Code";
        internal const string DuplicateCodeIssueType = "CR - Duplicate Code";

        internal const string DeadCodeMarkerType = "CR - Dead Code";
        internal const string DeadCodeIssueType = "CR - Dead Code";

        /// <summary>
        /// The null value is expected: the editor builds error and classification types from the
        /// export attributes alone. Hint is placed after the editor's own syntax error type.
        /// </summary>
        [DisplayName("CR - Hint")]
        [Name("CR - Hint")]
        [Order(After = "syntax error")]
        [Export(typeof(ErrorTypeDefinition))]
        internal static ErrorTypeDefinition OnTheFlyHintIssueDefinition = null;

        /// <summary>
        /// Exported under the same name as the error type above, so one string serves both as the
        /// squiggle error type and as the classification type.
        /// </summary>
        [Export(typeof(ClassificationTypeDefinition))]
        [Name("CR - Hint")]
        internal static ClassificationTypeDefinition OnTheFlyHintClassificationDefinition = null;

        /// <summary>
        /// Together the Order attributes give the chain Dead Code, Duplicate Code, severe,
        /// moderate, light, Error, Warning, Hint, syntax error, each placed before the next.
        /// Renaming any entry breaks the link to its neighbor.
        /// </summary>
        [DisplayName("CR - Warning")]
        [Name("CR - Warning")]
        [Order(Before = "CR - Hint")]
        [Export(typeof(ErrorTypeDefinition))]
        internal static ErrorTypeDefinition OnTheFlyWarningIssueDefinition = null;

        [Export(typeof(ClassificationTypeDefinition))]
        [Name("CR - Warning")]
        internal static ClassificationTypeDefinition OnTheFlyWarningClassificationDefinition = null;

        [DisplayName("CR - Error")]
        [Name("CR - Error")]
        [Order(Before = "CR - Warning")]
        [Export(typeof(ErrorTypeDefinition))]
        internal static ErrorTypeDefinition OnTheFlyErrorIssueDefinition = null;

        [Export(typeof(ClassificationTypeDefinition))]
        [Name("CR - Error")]
        internal static ClassificationTypeDefinition OnTheFlyErrorClassificationDefinition = null;

        [DisplayName("CR - Design Issue (light)")]
        [Name("CR - Design Issue (light)")]
        [Order(Before = "CR - Error")]
        [Export(typeof(ErrorTypeDefinition))]
        internal static ErrorTypeDefinition LightCodeSmellIssueDefinition = null;

        [Export(typeof(ClassificationTypeDefinition))]
        [Name("CR - Design Issue (light)")]
        internal static ClassificationTypeDefinition LightCodeSmellIssueClassificationDefinition = null;

        [DisplayName("CR - Design Issue (moderate)")]
        [Name("CR - Design Issue (moderate)")]
        [Order(Before = "CR - Design Issue (light)")]
        [Export(typeof(ErrorTypeDefinition))]
        internal static ErrorTypeDefinition ModerateCodeSmellIssueDefinition = null;

        [Export(typeof(ClassificationTypeDefinition))]
        [Name("CR - Design Issue (moderate)")]
        internal static ClassificationTypeDefinition ModerateCodeSmellIssueClassificationDefinition = null;

        [DisplayName("CR - Design Issue (severe)")]
        [Name("CR - Design Issue (severe)")]
        [Order(Before = "CR - Design Issue (moderate)")]
        [Export(typeof(ErrorTypeDefinition))]
        internal static ErrorTypeDefinition SevereCodeSmellIssueDefinition = null;

        [Export(typeof(ClassificationTypeDefinition))]
        [Name("CR - Design Issue (severe)")]
        internal static ClassificationTypeDefinition SevereCodeSmellIssueClassificationDefinition = null;

        [DisplayName("CR - Duplicate Code")]
        [Name("CR - Duplicate Code")]
        [Order(Before = "CR - Design Issue (severe)")]
        [Export(typeof(ErrorTypeDefinition))]
        internal static ErrorTypeDefinition DuplicateCodeIssueDefinition = null;

        [Export(typeof(ClassificationTypeDefinition))]
        [Name("CR - Duplicate Code")]
        internal static ClassificationTypeDefinition DuplicateCodeIssueClassificationDefinition = null;

        /// <summary>
        /// Dead Code sits at the head of the Order chain, placed before Duplicate Code.
        /// </summary>
        [DisplayName("CR - Dead Code")]
        [Name("CR - Dead Code")]
        [Order(Before = "CR - Duplicate Code")]
        [Export(typeof(ErrorTypeDefinition))]
        internal static ErrorTypeDefinition DeadCodeIssueDefinition = null;

        [Export(typeof(ClassificationTypeDefinition))]
        [Name("CR - Dead Code")]
        internal static ClassificationTypeDefinition DeadCodeIssueClassificationDefinition = null;

        /// <summary>
        /// Each squiggle issue name is mapped to itself. Dictionary.Add throws on a duplicate key,
        /// so the seven names added here must stay distinct.
        /// </summary>
        static TextMarkerClassifications()
        {
            _MarkerTextClassificationMap = new Dictionary<string, string>();
            _MarkerSquiggleClassificationMap = new Dictionary<string, string>();
            _MarkerSquiggleClassificationMap.Add(OnTheFlyHintIssueType, OnTheFlyHintIssueType);
            _MarkerSquiggleClassificationMap.Add(OnTheFlyErrorIssueType, OnTheFlyErrorIssueType);
            _MarkerSquiggleClassificationMap.Add(OnTheFlyWarningIssueType, OnTheFlyWarningIssueType);
            _MarkerSquiggleClassificationMap.Add(LightCodeSmellIssueType, LightCodeSmellIssueType);
            _MarkerSquiggleClassificationMap.Add(ModerateCodeSmellIssueType, ModerateCodeSmellIssueType);
            _MarkerSquiggleClassificationMap.Add(SevereCodeSmellIssueType, SevereCodeSmellIssueType);
            _MarkerSquiggleClassificationMap.Add(DuplicateCodeIssueType, DuplicateCodeIssueType);
        }

        /// <summary>
        /// Lookups use the default string comparer, so they are ordinal and case-sensitive: CR -
        /// hint would not match CR - Hint.
        /// </summary>
        private static Dictionary<string, string> _MarkerTextClassificationMap;
        private static Dictionary<string, string> _MarkerSquiggleClassificationMap;

        /// <summary>
        /// Returns the stored text classification for a display name, or an empty string rather
        /// than null when the name is null, empty or not in the map.
        /// </summary>
        public static string MapMarkerTextClassificationName(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
            {
                return string.Empty;
            }

            string value;
            if (_MarkerTextClassificationMap.TryGetValue(displayName, out value))
            {
                return value;
            }

            return string.Empty;
        }
        /// <summary>
        /// Only DeadCode has a text classification here; every other marker kind yields null,
        /// unlike the name lookups, which return an empty string.
        /// </summary>
        public static string MapMarkerTextClassificationType(TextMarkerType markerType)
        {
            if (markerType == TextMarkerType.DeadCode)
                return DeadCodeIssueType;

            return null;
        }

        /// <summary>
        /// For example, TextMarkerType.Warning gives CR - Warning. DeadCode and any unlisted kind
        /// fall through to null, since dead code is handled by MapMarkerTextClassificationType.
        /// </summary>
        public static string MapMarkerSquiggleClassificationType(TextMarkerType markerType)
        {
            switch (markerType)
            {
                case TextMarkerType.Hint:
                    return OnTheFlyHintIssueType;
                case TextMarkerType.Warning:
                    return OnTheFlyWarningIssueType;
                case TextMarkerType.Error:
                    return OnTheFlyErrorIssueType;
                case TextMarkerType.LightCodeSmell:
                    return LightCodeSmellIssueType;
                case TextMarkerType.ModerateCodeSmell:
                    return ModerateCodeSmellIssueType;
                case TextMarkerType.SevereCodeSmell:
                    return SevereCodeSmellIssueType;
                case TextMarkerType.DuplicateCode:
                    return DuplicateCodeIssueType;
            }

            return null;
        }

        /// <summary>
        /// Because every squiggle name maps to itself, this returns its input for the seven
        /// squiggle names, for instance CR - Error gives CR - Error. It returns an empty string for
        /// anything else, including CR - Dead Code.
        /// </summary>
        public static string MapMarkerSquiggleClassificationName(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
            {
                return string.Empty;
            }

            string value;
            if (_MarkerSquiggleClassificationMap.TryGetValue(displayName, out value))
            {
                return value;
            }

            return string.Empty;
        }
    }
}
