/*
 * Inserts itself into a text view's command chain so that editor keys can drive the IntelliRush
 * completion UI before the editor sees them. Exec first forwards everything untouched while
 * CodeRush is not loaded, IntelliRush is off or CodeRush is disabled for the solution. Otherwise
 * it reads the typed character, gives the snippet expansion client the first chance at the
 * command, then maps the command to an IntelliRushKeyboardCommand and raises it through
 * EventService. Anything not consumed goes on to the next handler, and QueryStatus always defers
 * to it.
 */
using DevExpress.CodeRush.Core;
using DevExpress.IntelliRush.Core;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;

namespace DevExpress.ZenmeRix.MefComponents.IntelliRush
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;

    internal class IntelliRushCommandHandler : IOleCommandTarget
    {
        /// <summary>
        /// Set by AddCommandFilter in the constructor; every command this filter does not consume,
        /// and every QueryStatus call, is passed to it.
        /// </summary>
        private IOleCommandTarget _NextCommandHandler;
        private IntelliRushExpansionClient _ExpansionClient;

        internal IntelliRushCommandHandler(IVsTextView textViewAdapter)
        {
            textViewAdapter.AddCommandFilter(this, out _NextCommandHandler);
            _ExpansionClient = new IntelliRushExpansionClient(textViewAdapter);
        }

        /// <summary>
        /// Returns S_OK only when a mapped command was handled and was not a commit keystroke;
        /// S_FALSE tells Exec to pass the command on.
        /// </summary>
        private int ExecuteIntelliRushCommand(Guid pguidCmdGroup, uint nCmdID, char typedChar)
        {
            IntelliRushKeyboardCommand command;

            bool commitKeyPress;
            // When commitKeyPress comes back true, a handled commit still returns S_FALSE below,
            // so the key also reaches the next handler.
            if (IntellisenseHelper.DetectCommit(pguidCmdGroup, nCmdID, typedChar, out commitKeyPress))
                command = IntelliRushKeyboardCommand.Commit;
            else
            {
                // IDs are compared against VSStd2K values without checking the group, so an ID
                // from another group with the same number maps the same way; PAGEDN is the one
                // case that also checks the group.
                switch (nCmdID)
                {
                    case (uint)VSConstants.VSStd2KCmdID.LEFT:
                        command = IntelliRushKeyboardCommand.Left;
                        break;
                    case (uint)VSConstants.VSStd2KCmdID.RIGHT:
                        command = IntelliRushKeyboardCommand.Right;
                        break;
                    case (uint)VSConstants.VSStd2KCmdID.UP:
                        command = IntelliRushKeyboardCommand.Up;
                        break;
                    case (uint)VSConstants.VSStd2KCmdID.DOWN:
                        command = IntelliRushKeyboardCommand.Down;
                        break;
                    case (uint)VSConstants.VSStd2KCmdID.PAGEUP:
                        command = IntelliRushKeyboardCommand.PageUp;
                        break;
                    case (uint)VSConstants.VSStd2KCmdID.PAGEDN:
                        if (pguidCmdGroup == VSConstants.VSStd2K)
                            command = IntelliRushKeyboardCommand.PageDown;
                        else
                            return VSConstants.S_FALSE;
                        break;
                    case (uint)VSConstants.VSStd2KCmdID.BOL:
                        command = IntelliRushKeyboardCommand.Home;
                        break;
                    case (uint)VSConstants.VSStd2KCmdID.EOL:
                        command = IntelliRushKeyboardCommand.End;
                        break;
                    case (uint)VSConstants.VSStd2KCmdID.CANCEL:
                        command = IntelliRushKeyboardCommand.Cancel;
                        break;
                    // Unmapped commands such as plain TYPECHAR are never raised as events.
                    default:
                        return VSConstants.S_FALSE;
                }
            }

            bool handled = OnExecuteCommand(command, typedChar);

            if (handled && !commitKeyPress)
                return VSConstants.S_OK;

            return VSConstants.S_FALSE;
        }

        private bool OnExecuteCommand(IntelliRushKeyboardCommand command, char typedChar)
        {
            // For non-TYPECHAR commands Exec passes '\0', which becomes a null string rather than
            // a one-character string.
            string typeCharString = (typedChar == 0) ? null : typedChar.ToString();
            KeyboardCommandEventArgs args = new KeyboardCommandEventArgs(command, typeCharString);

            // Any exception from event handlers counts as not handled, so the key falls through to
            // the editor instead of being lost.
            try
            {
                EventService.OnExecuteCommand(this, args);
                return args.Handled;
            }
            catch
            {
                return false;
            }
        }

        public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (!CodeRush.IsLoaded)
                return _NextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
            
            if (!CodeRush.IntelliRush.Enabled || CodeRush.Language.CodeRushIsDisabledForSolution())
                return _NextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);

            char typedChar = '\0';

            // For TYPECHAR the native variant in pvaIn holds the character as a 16-bit value, so
            // it is unboxed to ushort before the char conversion.
            if (pguidCmdGroup == VSConstants.VSStd2K && nCmdID == (uint)VSConstants.VSStd2KCmdID.TYPECHAR)
                typedChar = (char)(ushort)Marshal.GetObjectForNativeVariant(pvaIn);

            // Runs before IntelliRush so Tab, BackTab, Return, End and Escape act on an open
            // snippet session first.
            if (_ExpansionClient != null && _ExpansionClient.Exec(nCmdID) == VSConstants.S_OK)
                return VSConstants.S_OK;

            if (ExecuteIntelliRushCommand(pguidCmdGroup, nCmdID, typedChar) == VSConstants.S_OK)
                return VSConstants.S_OK;

            return _NextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
        }

        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            return _NextCommandHandler.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
        }

        public IntelliRushExpansionClient ExpansionClient
        {
            get { return _ExpansionClient; }
        }
    }
}
