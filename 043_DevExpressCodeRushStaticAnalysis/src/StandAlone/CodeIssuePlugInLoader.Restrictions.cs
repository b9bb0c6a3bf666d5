using System.Reflection;

using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StaticAnalysisTools.StandAlone {
    public partial class CodeIssuePlugInLoader {
        /// <summary>
        /// True for an assembly that limits its loading to an IDE version or to installed products
        /// (as the IDE's loader reads them); outside the IDE neither can be met, so it is refused.
        /// </summary>
        bool HasRestrictions(Assembly assembly) {
            return GetCustomAttribute(assembly, typeof(VisualStudioVersionRestrictionAttribute)) != null
                || GetCustomAttributes(assembly, typeof(ZenmeRixProductRestrictionAttribute)).Length != 0;
        }
    }
}
