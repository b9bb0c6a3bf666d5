/*
 * Inserts snippet XML into a text view as a Visual Studio expansion and keeps the resulting
 * session, so that later Tab, Shift+Tab, Return, Cancel and EOL commands can drive it.
 * InsertAnyExpansion parses the text, starts the session and stores it. Exec, reached through the
 * command handler, moves between fields or ends the session. EndExpansion clears the session when
 * the editor ends it. The other IVsExpansionClient callbacks accept every type and kind and change
 * nothing.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using MSXML;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Foundation.Contexts;

namespace DevExpress.CodeRush.VSIntelliRush {
    class IntelliRushExpansionClient : IIntelliRushExpansionClient, IVsExpansionClient {
        #region Fields
        const string STR_ExpansionInsertionUIGuid = "694DD9B6-B865-4C5B-AD85-86356E9C88DC";
        /// <summary>
        /// Non-null only while an expansion started here is active; Exec treats null as having
        /// nothing to handle.
        /// </summary>
        IVsExpansionSession _ExpansionSession;
        IVsTextView _VsTextView;
        IContextProviderServices contextServices;
        #endregion
        internal IntelliRushExpansionClient(IVsTextView textViewAdapter, IContextProviderServices contextServices) {
            _VsTextView = textViewAdapter;
            _ExpansionSession = null;
            this.contextServices = contextServices;
        }
        #region Methods

        /// <summary>
        /// Returns false when the buffer cannot take expansions or the text is not well-formed XML.
        /// Otherwise it returns true only when the editor reports S_OK, and the session it gives
        /// back is stored for Exec.
        /// </summary>
        bool IIntelliRushExpansionClient.InsertAnyExpansion(string snippetText, TextSpan tsInsertPos) {
            IVsTextLines textLines; 
            _VsTextView.GetBuffer(out textLines);
            IVsExpansion expansion = textLines as IVsExpansion;
            if (expansion == null)
                return false;
            IXMLDOMNode snippet = GetSnippet(snippetText);
            if (snippet == null)
                return false;
            return expansion.InsertSpecificExpansion(snippet, tsInsertPos, this, new Guid(STR_ExpansionInsertionUIGuid), null, out _ExpansionSession) == VSConstants.S_OK;
        }

        IXMLDOMNode GetSnippet(string snippetText) {
            IXMLDOMDocument document = (IXMLDOMDocument)new DOMDocumentClass();
            if (!document.loadXML(snippetText))
                return null;
            // The parent of the document element is the document node itself, and that node is
            // what is passed as the snippet.
            return document.documentElement.parentNode;
        }

        int IIntelliRushExpansionClient.Exec(uint nCmdID) {
            return Exec(nCmdID);
        }

        /// <summary>
        /// Returns S_OK when the session used up the command and S_FALSE to let the caller go on;
        /// with no session, every command gets S_FALSE.
        /// </summary>
        internal int Exec(uint nCmdID) {
            if (_ExpansionSession == null)
                return VSConstants.S_FALSE;

            if (nCmdID == (int)VSConstants.VSStd2KCmdID.BACKTAB) {
                _ExpansionSession.GoToPreviousExpansionField();
                return VSConstants.S_OK;
            }
            else if (nCmdID == (int)VSConstants.VSStd2KCmdID.TAB) {
                _ExpansionSession.GoToNextExpansionField(0);
                return VSConstants.S_OK;
            }
            else if (nCmdID == (int)VSConstants.VSStd2KCmdID.RETURN ||
                nCmdID == (int)VSConstants.VSStd2KCmdID.CANCEL || nCmdID == (int)VSConstants.VSStd2KCmdID.EOL) {
                // While IntelliSense is active, the ending keys are left for the completion list
                // and the session stays open.
                if (contextServices != null && contextServices.EvaluateContextExpression("IntellisenseActive"))
                    return VSConstants.S_FALSE;
                // The session is dropped only when it ends successfully; otherwise it is kept and
                // the command passes on.
                if (_ExpansionSession.EndCurrentExpansion(0) == VSConstants.S_OK) {
                    _ExpansionSession = null;
                    return VSConstants.S_OK;
                }
            }

            return VSConstants.S_FALSE;
        }

        #endregion

        #region IVsExpansionClient Members

        public int GetExpansionFunction(IXMLDOMNode xmlFunctionNode, string bstrFieldName, out IVsExpansionFunction pFunc) {
            pFunc = null;
            return VSConstants.S_OK;
        }

        public int FormatSpan(IVsTextLines pBuffer, [ComAliasName("Microsoft.VisualStudio.TextManager.Interop.TextSpan")]TextSpan[] ts) {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called by the editor when the session ends, so that Exec stops sending commands to it.
        /// </summary>
        public int EndExpansion() {
            _ExpansionSession = null;
            return VSConstants.S_OK;
        }

        public int IsValidType(IVsTextLines pBuffer, [ComAliasName("Microsoft.VisualStudio.TextManager.Interop.TextSpan")]TextSpan[] ts, string[] rgTypes, int iCountTypes, [ComAliasName("Microsoft.VisualStudio.OLE.Interop.BOOL")]out int pfIsValidType) {
            // Every type is accepted, and IsValidKind below does the same for kinds, so no snippet
            // is refused on these grounds.
            pfIsValidType = 1;
            return VSConstants.S_OK;
        }

        public int IsValidKind(IVsTextLines pBuffer, [ComAliasName("Microsoft.VisualStudio.TextManager.Interop.TextSpan")]TextSpan[] ts, string bstrKind, [ComAliasName("Microsoft.VisualStudio.OLE.Interop.BOOL")]out int pfIsValidKind) {
            pfIsValidKind = 1;
            return VSConstants.S_OK;
        }

        public int OnBeforeInsertion(IVsExpansionSession pSession) {
            return VSConstants.S_OK;
        }

        public int OnAfterInsertion(IVsExpansionSession pSession) {
            return VSConstants.S_OK;
        }

        public int PositionCaretForEditing(IVsTextLines pBuffer, [ComAliasName("Microsoft.VisualStudio.TextManager.Interop.TextSpan")]TextSpan[] ts) {
            return VSConstants.S_OK;
        }

        public int OnItemChosen(string pszTitle, string pszPath) {
            return VSConstants.S_OK;
        }

        #endregion
    }
}
