using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Strings {
    // The plug-in's own walk up to the calls that hold a literal.
    public partial class InlineFormatItemPlugIn {
        /// <summary>The nearest call (a call statement or a call expression) above the element; null where there is none.</summary>
        private LanguageElement GetNextParentMethodCall(LanguageElement element) {
            if (element == null)
                return null;
            for (LanguageElement parent = element.Parent; parent != null; parent = parent.Parent)
                if (parent is MethodCallExpression || parent is MethodCall)
                    return parent;
            return null;
        }
    }
}
