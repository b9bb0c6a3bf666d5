/*
 * Languages a test can target; Unspecified is the zero value.
 */
namespace DevExpress.ZenmeRix.Testing {
    public enum Language {
        Unspecified,
        CSharp,
        Basic,
        CPlusPlus,
        ManagedCPlusPlus,
        ASP,
        XAML,
        JavaScript,
    }
}
