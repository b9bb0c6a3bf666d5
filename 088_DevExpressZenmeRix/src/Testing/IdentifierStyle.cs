/*
 * Describes a naming style as a letter case plus a prefix and a suffix. The three-argument
 * constructor turns a null prefix or suffix into an empty string.
 */
namespace DevExpress.ZenmeRix.Testing {
    public enum IdentifierCase {
        Camel,
        Pascal
    }
    public struct IdentifierStyle {
        public readonly IdentifierCase Case;
        public readonly string Prefix;
        public readonly string Suffix;
        public IdentifierStyle(IdentifierCase @case)
            : this(@case, string.Empty, string.Empty) {
        }
        public IdentifierStyle(IdentifierCase @case, string prefix, string suffix) {
            Case = @case;
            Prefix = prefix;
            Suffix = suffix;
            // Writers such as TestHelper.UpdateCodeStyle store Prefix and Suffix directly, so a
            // constructed style holds empty strings rather than null.
            if (Prefix == null)
                Prefix = string.Empty;
            if (Suffix == null)
                Suffix = string.Empty;
        }
    }
}
