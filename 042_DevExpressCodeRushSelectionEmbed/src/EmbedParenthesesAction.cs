/*
 * Wraps the stream selection in a plain pair of parentheses. It leaves moveCaretBefore at its
 * default of false, so Embed does not move the caret itself.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.Contexts;
using DevExpress.CodeRush.Foundation.Markers;
using DevExpress.CodeRush.Foundation.Selection;
using DevExpress.CodeRush.Foundation.Undo;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Selection;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Selection.Embeddings
{
    [ExportAction]
    sealed class EmbedParenthesesAction : EmbedParenthesesActionBase
    {
        const string ActionNameText = "EmbedParentheses";
        const string DescriptionText = "Embeds the selection inside parentheses";

        protected override void ExecuteAction(ActionExecuteInfo info)
        {
            // The last argument names the undo entry. For the selection x + 1, the buffer ends up
            // holding (x + 1).
            Embed(info, "(", ")", "Embed: parentheses");
        }

        public override string ActionName { get { return ActionNameText; } }
        public override string Description { get { return DescriptionText; } }
    }
}
