/*
 * Adapts one embedding into a light-bulb menu entry. The embedding's caption and group flag feed
 * the menu, and availability depends only on the span being non-empty. Applying sends a tracking
 * event, then asks the smart-selection service to embed the current selection by name.
 */
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Extensions;
using DevExpress.CodeRush.Foundation.Embeddings;
using DevExpress.CodeRush.Foundation.LightBulb;
using DevExpress.CodeRush.Foundation.Selection;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Selection.Embeddings.LightBulb
{
    class EmbeddingLightBulbAction : ILightBulbAction
    {
        Embedding embedding;
        ISmartSelectionService service;

        public EmbeddingLightBulbAction(ISmartSelectionService service, Embedding embedding)
        {
            this.service = service;
            this.embedding = embedding;
        }

        public Task Apply(ITextDocument document, TextSpan span, CancellationToken cancellationToken)
        {
            EventTracker.Send(string.Format("Selection_Embedding_{0}", embedding.Name));
            // The service works from the current selection, not from the span passed in. The
            // returned Task completes when EmbedSelection returns.
            return Task.Factory.StartNew(() => service.EmbedSelection(embedding.Name));

        }

        public Task<bool> IsAvailable(ITextDocument document, TextSpan span, CancellationToken cancellationToken)
        {
            return Task.FromResult(!span.IsEmpty);
        }

        public string DisplayText => embedding.Caption;

        public bool BeginGroup => embedding.BeginGroup;
    }
}
