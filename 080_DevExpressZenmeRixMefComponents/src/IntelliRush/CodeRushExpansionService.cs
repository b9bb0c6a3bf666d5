using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.IntelliRush.Core;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;

namespace DevExpress.ZenmeRix.MefComponents.IntelliRush
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;

    /// <summary>
    /// Commits a method through the core's text expansion engine, in the active document at the caret, as one undo
    /// step: the typed part of the name is deleted left of the caret and the call expanded in its place. Expanded
    /// (the CodeRushExpanded text field option), each argument is a text field holding its parameter's name, the first
    /// one active, and the caret's final target after the call; else the caret is put inside the parentheses. The
    /// committing character follows the call. Then the IDE's parameter info opens.
    /// </summary>
    internal class CodeRushExpansionService : ExpansionServiceBase
    {
        readonly bool expanded;

        public CodeRushExpansionService(ICompletionSession session, bool expanded)
            : base(session)
        {
            this.expanded = expanded;
        }

        /// <summary>The call as the expansion engine takes it, with its text commands.</summary>
        internal string GetExpansion(CommitExpansionArgs args)
        {
            List<string> arguments = GetArguments(args.Method);
            string suffix = CodeRush.TextExpansions.EscapeExpansionCharacters(GetTypedSuffix(args));
            if (!expanded || arguments.Count == 0)
                return args.Method.Name + "(" + CodeRush.TextCommands.Format("Caret") + ")" + suffix;
            // The out or ref before a name stays text; the name is the field. The caret in the first field makes it
            // the active one.
            IEnumerable<string> fields = arguments.Select((argument, index) => {
                int nameStart = argument.LastIndexOf(' ') + 1;
                return argument.Substring(0, nameStart) + (index == 0 ? CodeRush.TextCommands.Format("Caret") : string.Empty)
                    + CodeRush.TextCommands.Format("Field", argument.Substring(nameStart));
            });
            return args.Method.Name + "(" + string.Join(", ", fields) + ")" + suffix + CodeRush.TextCommands.Format("FinalTarget");
        }

        public override void CommitExpansion(CommitExpansionArgs args)
        {
            if (args == null || args.Method == null)
                return;
            SnapshotSpan? typedSpan = GetTypedSpan();
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (typedSpan == null || document == null)
                return;
            DismissSession();
            SourcePoint caret = CodeRush.Caret.SourcePoint;
            if (caret.IsEmpty)
                return;
            // The typed name is on the caret's line, left of it.
            SourcePoint start = new SourcePoint(caret.Line, Math.Max(1, caret.Offset - typedSpan.Value.Length));
            CodeRush.UndoStack.BeginUpdate("IntelliRush: " + args.Method.Name);
            try
            {
                if (start != caret)
                    document.DeleteText(start, caret);
                CodeRush.TextExpansions.Insert(document, start, GetExpansion(args));
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            finally
            {
                CodeRush.UndoStack.EndUpdate();
            }
            ShowParameterInfo();
        }
    }
}
