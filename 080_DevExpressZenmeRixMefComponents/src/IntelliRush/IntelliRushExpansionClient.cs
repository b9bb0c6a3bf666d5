/*
 * Inserts snippet XML into a text view through the Visual Studio expansion service and then lets a
 * few keys steer the resulting snippet session. InsertAnyExpansion parses the snippet text, hands
 * it to the buffer's IVsExpansion with this object as the client, and keeps the returned session.
 * While that session is held, Exec moves between fields on Tab and BackTab and ends the session on
 * End, Return or Escape. The session is cleared again when Exec ends it or when Visual Studio
 * calls EndExpansion. The remaining client callbacks keep Visual Studio's defaults or accept
 * everything.
 */
using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using MSXML;
using System;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;

namespace DevExpress.ZenmeRix.MefComponents.IntelliRush
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;

    internal class IntelliRushExpansionClient : IVsExpansionClient
    {
        private const string STR_ExpansionInsertionUIGuid = "694DD9B6-B865-4C5B-AD85-86356E9C88DC";
        /// <summary>
        /// Non-null only between a successful insertion and the end of that expansion; Exec does
        /// nothing while it is null.
        /// </summary>
        private IVsExpansionSession _ExpansionSession;
        private IVsTextView _VsTextView;

        internal IntelliRushExpansionClient(IVsTextView textViewAdapter)
        {
            _VsTextView = textViewAdapter;
            _ExpansionSession = null;
        }

        /// <summary>
        /// Returns false when the buffer does not support expansions or the snippet text is not
        /// well-formed XML; otherwise returns whether Visual Studio accepted the insertion at
        /// tsInsertPos.
        /// </summary>
        internal bool InsertAnyExpansion(string snippetText, TextSpan tsInsertPos)
        {
            IVsTextLines lines;
            _VsTextView.GetBuffer(out lines);

            IVsExpansion expansionManager = lines as IVsExpansion;
            if (expansionManager == null)
                return false;

            IXMLDOMNode domNode = GetSnippet(snippetText);
            if (domNode == null)
                return false;

            // The out parameter stores the new session in _ExpansionSession, which turns on key
            // handling in Exec.
            return expansionManager.InsertSpecificExpansion(domNode, tsInsertPos, this, new Guid(STR_ExpansionInsertionUIGuid), null, out _ExpansionSession) == VSConstants.S_OK;
        }

        /// <summary>
        /// Returns null when loadXML fails, so callers can treat bad snippet text as a refused
        /// insertion.
        /// </summary>
        private IXMLDOMNode GetSnippet(string snippetText)
        {
            IXMLDOMDocument document = (IXMLDOMDocument)new DOMDocumentClass();
            // External DTDs and entities referenced by the snippet are not fetched while it loads.
            document.resolveExternals = false;
            if (!document.loadXML(snippetText))
                return null;
            // The parent of the root element is the document node itself, so the whole parsed
            // document is handed on.
            return document.documentElement.parentNode;
        }

        /// <summary>
        /// S_OK means the key was consumed by the snippet session; S_FALSE lets the caller keep
        /// processing it.
        /// </summary>
        internal int Exec(uint nCmdID)
        {
            if (_ExpansionSession == null)
                return VSConstants.S_FALSE;

            if (nCmdID == (uint)VSConstants.VSStd2KCmdID.BACKTAB)
            {
                _ExpansionSession.GoToPreviousExpansionField();
                return VSConstants.S_OK;
            }
            else if (nCmdID == (uint)VSConstants.VSStd2KCmdID.TAB)
            {
                _ExpansionSession.GoToNextExpansionField(0);
                return VSConstants.S_OK;
            }
            else if (nCmdID == (uint)VSConstants.VSStd2KCmdID.EOL || nCmdID == ((uint)VSConstants.VSStd2KCmdID.RETURN) || nCmdID == ((uint)VSConstants.VSStd2KCmdID.CANCEL))
            {
                // Leave snippet mode, unless the completion list is still active.
                if (CodeRush.IsLoaded && CodeRush.Intellisense.IsIntellisenseActive)
                    return VSConstants.S_FALSE;
                
                // If Visual Studio refuses to end the expansion, the session is kept and S_FALSE
                // lets the key continue.
                if (_ExpansionSession.EndCurrentExpansion(0) == VSConstants.S_OK)
                {
                    _ExpansionSession = null;
                    return VSConstants.S_OK;
                }
            }

            return VSConstants.S_FALSE;
        }

        #region IVsExpansionClient Members

        /// <summary>
        /// A null function with S_OK means no snippet field gets a custom expansion function.
        /// </summary>
        public int GetExpansionFunction(IXMLDOMNode xmlFunctionNode, string bstrFieldName, out IVsExpansionFunction pFunc)
        {
            pFunc = null;
            return VSConstants.S_OK;
        }

        public int FormatSpan(IVsTextLines pBuffer, [ComAliasName("Microsoft.VisualStudio.TextManager.Interop.TextSpan")] TextSpan[] ts)
        {
            return VSConstants.S_OK;
        }

        public int EndExpansion()
        {
            // Called by Visual Studio when the session ends by any route, so a later Exec does not
            // act on a finished session.
            _ExpansionSession = null;
            return VSConstants.S_OK;
        }

        public int IsValidType(IVsTextLines pBuffer, [ComAliasName("Microsoft.VisualStudio.TextManager.Interop.TextSpan")] TextSpan[] ts, string[] rgTypes, int iCountTypes, [ComAliasName("Microsoft.VisualStudio.OLE.Interop.BOOL")] out int pfIsValidType)
        {
            // A value of 1 is TRUE, so the snippet is allowed for every type in every span.
            pfIsValidType = 1;
            return VSConstants.S_OK;
        }

        public int IsValidKind(IVsTextLines pBuffer, [ComAliasName("Microsoft.VisualStudio.TextManager.Interop.TextSpan")] TextSpan[] ts, string bstrKind, [ComAliasName("Microsoft.VisualStudio.OLE.Interop.BOOL")] out int pfIsValidKind)
        {
            // Every snippet kind is likewise accepted.
            pfIsValidKind = 1;
            return VSConstants.S_OK;
        }

        public int OnBeforeInsertion(IVsExpansionSession pSession)
        {
            return VSConstants.S_OK;
        }

        public int OnAfterInsertion(IVsExpansionSession pSession)
        {
            return VSConstants.S_OK;
        }

        public int PositionCaretForEditing(IVsTextLines pBuffer, [ComAliasName("Microsoft.VisualStudio.TextManager.Interop.TextSpan")] TextSpan[] ts)
        {
            return VSConstants.S_OK;
        }

        public int OnItemChosen(string pszTitle, string pszPath)
        {
            return VSConstants.S_OK;
        }

        #endregion
    }
}
