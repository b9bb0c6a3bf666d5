/*
 * Turns editor keystrokes and Visual Studio command IDs into IntelliRush keyboard commands, passes
 * them to the imported command handler and reports whether the handler took them.
 * ExecuteIntelliRushCommand picks the command. Commit characters from the completion service,
 * whitespace, punctuation other than underscore and some command IDs give CommitCompletion. Other
 * IDs give navigation, undo/redo, clipboard or help commands. IsVBCustomCommit stops '(' from
 * committing a Visual Basic generic completion. The three services come from MEF import.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Intellisense;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using Microsoft.VisualStudio;

namespace DevExpress.CodeRush.VSIntelliRush {
    internal class IntelliRushCommandFactoryBase {
        [Import]
        internal IActiveContextServices ActiveContextServices { get; set; }
        [Import]
        internal IExecuteCommandHandler CommandHandler { get; set; }
        [Import]
        internal ICompletionServices Completion { get; set; }

        /// <summary>
        /// True only when '(' is typed in a Visual Basic document and the selected completion's
        /// display text holds '(Of ' with a ')' after it, as in 'List(Of T)'. A missing service or
        /// empty text gives false.
        /// </summary>
        internal bool IsVBCustomCommit(char typedChar) {
            if(typedChar != '(')
                return false;
            if(Completion == null || ActiveContextServices == null)
                return false;
            if(ActiveContextServices.GetActiveRoslynLanguage() != "Visual Basic")
                return false;
            string completionText = Completion.GetSelectedCompletionDisplayText();
            if(string.IsNullOrEmpty(completionText))
                return false;
            // Both searches take the first match, so text whose first ')' comes before '(Of '
            // gives false.
            int startOfParamsSign = completionText.IndexOf("(Of ");
            int endOfParamsSign = completionText.IndexOf(")");
            return startOfParamsSign != -1 && endOfParamsSign != -1 && startOfParamsSign < endOfParamsSign;
        }

        internal bool CallExecuteIntelliRushCommand(Guid pguidCmdGroup, uint nCmdID, char typedChar) {
            return ExecuteIntelliRushCommand(pguidCmdGroup, nCmdID, typedChar);
        }

        /// <summary>
        /// Returns true only when a command is chosen and the handler marks it handled. It also
        /// returns false when no command applies.
        /// </summary>
        protected bool ExecuteIntelliRushCommand(Guid pguidCmdGroup, uint nCmdID, char typedChar) {
            bool wordSeparator, needCommit;
            // The service says whether the character separates words and, if so, whether it should
            // commit. A separator that need not commit returns false without trying the rules
            // below.
            Completion.IsCommitCharacter(typedChar, out wordSeparator, out needCommit);
            if(wordSeparator)
                return needCommit && !IsVBCustomCommit(typedChar) && OnExecuteCommand(KeyboardCommand.CommitCompletion, typedChar, nCmdID);
            KeyboardCommand command;
            // Whitespace commits unless CanCommitOnWhiteSpace objects, and it never reaches the ID
            // checks.
            if(char.IsWhiteSpace(typedChar)) {
                if(CanCommitOnWhiteSpace())
                    command = KeyboardCommand.CommitCompletion;
                else
                    return false;
            }
            else if(char.IsPunctuation(typedChar) && typedChar != '_' && !IsVBCustomCommit(typedChar)) {
                command = KeyboardCommand.CommitCompletion;
            }
            else if(nCmdID == 3 && pguidCmdGroup == VSConstants.VSStd2K) {
                command = KeyboardCommand.CommitCompletion;
            }
            else {
                // These IDs are matched without looking at the command group. Any ID not listed
                // returns false.
                switch(nCmdID) {
                    case 7:
                        command = KeyboardCommand.SelectNextCompletion;
                        break;
                    case 9:
                        command = KeyboardCommand.SelectPreviousCompletion;
                        break;
                    case 11:
                        command = KeyboardCommand.SelectNextPage;
                        break;
                    case 13:
                        command = KeyboardCommand.SelectPreviousPage;
                        break;
                    case 27:
                        command = KeyboardCommand.Undo;
                        break;
                    case 29:
                        command = KeyboardCommand.Redo;
                        break;
                    case 19:
                        command = KeyboardCommand.Cut;
                        break;
                    case 23:
                        command = KeyboardCommand.Paste;
                        break;
                    case 4:
                        command = KeyboardCommand.CommitCompletion;
                        break;
                    case 103:
                        command = KeyboardCommand.ContextHelp;
                        break;
                    default:
                        return false;
                }
            }
            return OnExecuteCommand(command, typedChar, nCmdID);
        }
        bool OnExecuteCommand(KeyboardCommand command, char typedChar, uint cmndId) {
            // NUL stands for no typed character, which the listener passes for non-typing
            // commands, so the args get null text.
            string typedCharStr = typedChar == '\0' ? null : typedChar.ToString();
            KeyboardCommandEventArgs kbCommandEventArgs = new KeyboardCommandEventArgs(command, typedCharStr);
            kbCommandEventArgs.CmndId = cmndId;
            // Any exception from the handler is swallowed and counts as not handled.
            try {
                CommandHandler.OnExecuteCommand(this, kbCommandEventArgs);
                return kbCommandEventArgs.Handled;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Returns false only when the selection starts exactly where a C# argument or a Visual
        /// Basic simple argument starts, so a space typed there does not commit. A missing service,
        /// document or root, or any exception, allows the commit.
        /// </summary>
        bool CanCommitOnWhiteSpace() {
            try {
                if (ActiveContextServices == null)
                    return true;

                Microsoft.CodeAnalysis.Document document = ActiveContextServices.GetActiveDocument();
                if (document == null)
                    return true;

                Microsoft.CodeAnalysis.SyntaxNode rootNode = document.GetSyntaxRootSync();
                if (rootNode == null)
                    return true;

                var selectionSpan = ActiveContextServices.GetSelectionSpan();
                var argument = rootNode.FindNode<Microsoft.CodeAnalysis.CSharp.Syntax.ArgumentSyntax>(selectionSpan, true, false, true, false);
                // For example, a selection starting at 10 with an argument starting at 10 blocks
                // the commit, while an argument starting at 8 does not.
                if (argument != null && argument.SpanStart == selectionSpan.Start)
                    return false;

                var vbSimpleargument = rootNode.FindNode<SimpleArgumentSyntax>(selectionSpan, true, false, true, false);
                if (vbSimpleargument != null && vbSimpleargument.SpanStart == selectionSpan.Start)
                    return false;
                return true;
            }
            catch(Exception ex) {
                Log.SendException(ex);
                return true;
            }
        }
    }
}
