/*
 * Names of classification format maps that TextPartsService requests for completion items and
 * tooltips.
 */
namespace DevExpress.ZenmeRix.MefComponents.IntelliRush {
    public static class ClassificationFormatMapKeys {
        public const string Tooltip = "tooltip";
        public const string Text = "text";

        public const string Completion = "completion";
    }
}
