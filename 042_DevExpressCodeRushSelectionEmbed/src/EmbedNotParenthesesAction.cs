/*
 * Wraps the stream selection in a negation. It picks the operator text from the active document's
 * language and passes it, with an opening and a closing parenthesis, to the shared Embed helper,
 * which does the buffer edit and the undo.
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
    sealed class EmbedNotParenthesesAction : EmbedParenthesesActionBase
    {
        const string ActionNameText = "EmbedNotParentheses";
        const string DescriptionText = "Embeds the selection inside parentheses with inversion operator";

        protected override void ExecuteAction(ActionExecuteInfo info)
        {
            // Only the exact language name "Visual Basic" gets the keyword form with its trailing
            // space. Any other language gets "!". For a selection a > b, the result is Not (a > b)
            // in Visual Basic and !(a > b) otherwise.
            string notText = string.Empty;
            if (ActiveContext.GetActiveDocumentLanguage() == "Visual Basic")
                notText = "Not ";
            else
                notText = "!";
            Embed(info, notText + "(", ")", "Embed: not parentheses");
        }

        public override string ActionName { get { return ActionNameText; } }
        public override string Description { get { return DescriptionText; } }
    }
}
