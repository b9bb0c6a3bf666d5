/*
 * Opens Visual Studio parameter info (signature help) after a completion is committed, then
 * selects the signature at the committed model's index. TriggerSignatureHelpSession runs
 * Edit.ParameterInfo and calls GetSignatureHelpSession, which takes the top session of the text
 * view's intellisense stack from the injected map service.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Intellisense;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio.Utils;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;
namespace DevExpress.CodeRush.VSIntelliRush {
    internal class ExpansionServiceBase {
        IIntellisenseSessionStackMapService sessionStackMapService;
        protected ExpansionServiceBase(IIntellisenseSessionStackMapService sessionStackMapService) {
            this.sessionStackMapService = sessionStackMapService;
        }
        /// <summary>
        /// The command runs before args is checked, so parameter info opens even when args or its
        /// model is null. If the command throws, the exception is logged and no session is looked
        /// up.
        /// </summary>
        protected void TriggerSignatureHelpSession(ITextView textView, CommitExpansionArgs args) {
            try {
                EnvDTEUtils.ApplicationObject.ExecuteCommand("Edit.ParameterInfo", string.Empty);
            }
            catch(Exception ex) {
                Log.SendException(ex);
                return;
            }
            ISignatureHelpSession signatureHelpSession = GetSignatureHelpSession(textView);
            if (signatureHelpSession == null)
                return;
            if (args == null || args.Model == null)
                return;
            int selectedSignatureIndex = args.Model.Index;
            // An index outside the list leaves the session's own choice in place. For example,
            // index 3 with 2 signatures.
            if (selectedSignatureIndex < 0 || selectedSignatureIndex >= signatureHelpSession.Signatures.Count)
                return;
            signatureHelpSession.SelectedSignature = signatureHelpSession.Signatures[selectedSignatureIndex];
        }
        ISignatureHelpSession GetSignatureHelpSession(ITextView textView) {
            if(textView == null)
                return null;
            IIntellisenseSessionStackMapService sessionStackMapService = this.sessionStackMapService;
            if(sessionStackMapService == null)
                return null;
            IIntellisenseSessionStack sessionStack = sessionStackMapService.GetStackForTextView(textView);
            if(sessionStack == null)
                return null;
            // The 'as' cast gives null when the top session is of another kind, such as a
            // completion session.
            return sessionStack.TopSession as ISignatureHelpSession;
        }
    }
}
