/*
 * Declares through MEF an editor classification type named ZenmeRixBaseClassification. The engine
 * uses it as the base when it creates classification types for ids the registry does not know.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.ZenmeRix.MefComponents {
    internal static class ZenmeRixBaseClassificationDefinition {

        #region Export Definition
        [Export(typeof(ClassificationTypeDefinition))]
        [Name("ZenmeRixBaseClassification")]
        internal static ClassificationTypeDefinition ZenmeRixBaseClassification = null;
        #endregion
    }
}
