/*
 * Embedding action whose only logic is naming the "region" embedding. The EmbedAction base runs it
 * through the smart-selection service and reports its status.
 */
using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.Selection.Embeddings
{
    [ExportAction]
    public class EmbedRegionAction : EmbedAction
    {
        private const string ActionNameText = "EmbedRegion";
        private const string DescriptionText = "Embed region";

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
            get { return "region"; }
        }
    }
}
