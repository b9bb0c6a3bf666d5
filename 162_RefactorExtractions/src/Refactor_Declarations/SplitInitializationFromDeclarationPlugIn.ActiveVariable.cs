using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Declarations {
    public partial class SplitInitializationFromDeclarationPlugIn {
        /// <summary>The initialized declaration the element is, or stands in; null for one without an initializer.</summary>
        InitializedVariable GetActiveVariable(LanguageElement element) {
            return DeclarationsHelper.GetActiveVariable(element) as InitializedVariable;
        }
    }
}
