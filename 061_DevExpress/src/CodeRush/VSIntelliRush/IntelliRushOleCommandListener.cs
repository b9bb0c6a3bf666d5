/*
 * Lets the editor's OLE command routing reach IntelliRush keystroke handling through an exported
 * listener. Execute reads the typed character from varIn for the VSStd2K TYPECHAR command and uses
 * NUL for every other command. It then hands the group, ID and character to the base class, which
 * picks and runs a command. When the options say IntelliRush is disabled, Execute and
 * IsKnownCmdGroup both return false; missing options count as enabled.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Intellisense;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.IntelliRush.Options;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.CodeRush.VSIntelliRush {
    [
    Export(typeof(IOleCommandListener))
    ]
    internal class IntelliRushOleCommandListener: IntelliRushCommandFactoryBase, IOleCommandListener, IHasOrder {
        [Import]
        internal IIntelliRushOptionsContainer OptionsProvider { get; set; }

        public bool Execute(Guid cmdGroup, uint cmdID, uint cmdexecopt, ref object varIn, ref object varOut) {
            if(OptionsProvider != null && OptionsProvider.Options != null && !OptionsProvider.Options.Enabled)
                return false;
            char typedChar = '\0';
            if(cmdGroup == VSConstants.VSStd2K && cmdID == (uint)VSConstants.VSStd2KCmdID.TYPECHAR)
                typedChar = (char)(ushort)varIn;
            return ExecuteIntelliRushCommand(cmdGroup, cmdID, typedChar);
        }

        public bool IsKnownCmdGroup(Guid cmdGroupGuid) {
            if(OptionsProvider != null && OptionsProvider.Options != null && !OptionsProvider.Options.Enabled)
                return false;
            return cmdGroupGuid == VSConstants.VSStd2K;
        }

        public bool QueryStatus(Guid cmdGroup, uint cmdsCount, OLECMD[] prgCmds, IntPtr pCmdText, out int result) {
            result = 0;
            return false;
        }

        public int Order {
            get { return 0; }
        }
    }
}
