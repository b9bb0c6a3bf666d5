/*
 * Embedding action whose only logic is naming the "try/finally" embedding. The EmbedAction base
 * runs it through the smart-selection service and reports its status.
 */
using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.Selection.Embeddings
{
    [ExportAction]
    public class EmbedTryFinallyAction : EmbedAction
    {
        private const string ActionNameText = "EmbedTryFinally";
        private const string DescriptionText = "Embed try/finally";

        public override string ActionName
        {
            get { return ActionNameText; }
        }

        public override string Description
        {
            get { return DescriptionText; }
        }

        public override string EmbeddingName
        {
            get { return "try/finally"; }
        }
    }
}
