/*
 * Parentheses embedding that passes moveCaretBefore as true. After wrapping, the caret sits at the
 * selection's old start, just before the opening parenthesis.
 */
using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.Selection.Embeddings
{
    [ExportAction]
    sealed class EmbedParenthesesPlaceCaretBeforeAction : EmbedParenthesesActionBase
    {
        const string ActionNameText = "EmbedParentheses(PlaceCaretBefore)";
        const string DescriptionText = "Embeds the selection inside parentheses and place caret before selection";

        protected override void ExecuteAction(ActionExecuteInfo info)
        {
            Embed(info, "(", ")", "Embed: parentheses (place caret before)", true);
        }

        public override string ActionName { get { return ActionNameText; } }
        public override string Description { get { return DescriptionText; } }
    }
}
