/*
 * Exports a Visual Studio suggested-actions source provider for the text content type, so
 * embeddings can appear in the light bulb. MEF supplies the active-context and smart-selection
 * services. Each CreateSuggestedActionsSource call builds a new SuggestedActionsSource over the
 * cached embedding provider.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Embeddings;
using DevExpress.CodeRush.Foundation.LightBulb;
using DevExpress.CodeRush.Foundation.Selection;
using DevExpress.CodeRush.VSIntelliRush.XamlLightBulb;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.CodeRush.Selection.Embeddings.LightBulb
{
    [Name("CodeRushEmbeddings")]
    [ContentType("text")]
    [Order]
    [Export(typeof(ISuggestedActionsSourceProvider))]
    class EmbeddingsActionsSourceProvider : ISuggestedActionsSourceProvider
    {
        private ILightBulbActionProvider provider;
        [Import]
        internal IActiveContextServices activeContext { get; set; }
        internal IEnumerable<ILightBulbActionProvider> Providers
        {
            get
            {
                // The provider is created on the first enumeration and cached in the field, so
                // later sources reuse the same instance. Both imports must already be composed at
                // that point.
                yield return provider ?? (provider = new EmbeddingActionsProvider(SmartSelection, activeContext));
            }
        }


        [Import]
        internal ISmartSelectionService SmartSelection
        {
            get; set;
        }

        public ISuggestedActionsSource CreateSuggestedActionsSource(ITextView textView, Microsoft.VisualStudio.Text.ITextBuffer textBuffer)
        {
            return new SuggestedActionsSource(activeContext, Providers, false);
        }
    }
}
