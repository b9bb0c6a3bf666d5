using DevExpress.IntelliRush.Core;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.ZenmeRix.MefComponents.IntelliRush
{
    /// <summary>
    /// Commits a method in a view outside the editor (the tool windows that take code, where no snippet or text field
    /// runs): the typed part of the name becomes the call as plain text, the parameters' names its arguments, the
    /// committing character after it; the caret goes inside the parentheses when there are no arguments, else after
    /// the text.
    /// </summary>
    internal class NoEditorExpansionService : ExpansionServiceBase
    {
        /// <summary>The expansion client of the view's command filter is not used: no snippet session runs here.</summary>
        public NoEditorExpansionService(ICompletionSession session, IntelliRushExpansionClient expansionClient)
            : base(session)
        {
        }

        public override void CommitExpansion(CommitExpansionArgs args)
        {
            if (args == null || args.Method == null)
                return;
            SnapshotSpan? typedSpan = GetTypedSpan();
            if (typedSpan == null)
                return;
            ITextView textView = Session.TextView;
            DismissSession();

            string arguments = string.Join(", ", GetArguments(args.Method));
            string call = args.Method.Name + "(" + arguments + ")";
            string text = call + GetTypedSuffix(args);
            ITextBuffer buffer = typedSpan.Value.Snapshot.TextBuffer;
            ITextSnapshot after;
            using (ITextEdit edit = buffer.CreateEdit())
            {
                edit.Replace(typedSpan.Value, text);
                after = edit.Apply();
            }
            int caret = typedSpan.Value.Start.Position + (arguments.Length == 0 ? call.Length - 1 : text.Length);
            if (textView != null && textView.TextBuffer == buffer && textView.Caret != null)
                textView.Caret.MoveTo(new SnapshotPoint(after, caret));
        }
    }
}
