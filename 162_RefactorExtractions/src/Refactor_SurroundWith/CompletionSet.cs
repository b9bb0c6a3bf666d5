/*
 * Presents a fixed array of SurroundWithDefinition entries to Visual Studio's insertion UI through
 * IVsCompletionSet, giving each entry's Caption, ImageIndex and Description by index and the array
 * length as the count. The plug-in creates the set, passes it to InvokeInsertionUI and then hands
 * the returned IVsInsertionUI back through SetInsertionUI. When the user commits an entry,
 * OnCommit hides that UI and runs the chosen definition against the document supplied at
 * construction.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop.VSIP;
using DevExpress.CodeRush.Interop.VSIP8;
using UpdateCompletionFlags = Microsoft.VisualStudio.TextManager.Interop.UpdateCompletionFlags;

namespace Refactor_SurroundWith
{
    public class CompletionSet : IVsCompletionSet
    {
        const int S_OK = 0;
        const int E_UNEXPECTED = -2147418113;
        const int E_NOTIMPL = -2147467263;


        /// <summary>
        /// Document and definitions are fixed at construction and must both be non-null; the
        /// insertion UI arrives later through SetInsertionUI.
        /// </summary>
        TextDocument _Document;
        SurroundWithDefinition[] _Definitions;
        IVsInsertionUI _InsertionUI;

        public CompletionSet(TextDocument document, SurroundWithDefinition[] definitions)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (definitions == null)
                throw new ArgumentNullException("definitions");
            _Document = document;
            _Definitions = definitions;
        }

        /// <summary>
        /// Must be called before the user commits, because OnCommit calls Hide on this reference;
        /// the UI exists only after InvokeInsertionUI returns, so it cannot be a constructor
        /// argument.
        /// </summary>
        internal void SetInsertionUI(IVsInsertionUI insertionUI)
        {
            _InsertionUI = insertionUI;
        }

        #region IVsCompletionSet Members

        int IVsCompletionSet.GetInitialExtent(out int piLine, out int piStartCol, out int piEndCol)
        {
            // C# requires every out parameter to be assigned, so zeros are written even though the
            // call reports E_NOTIMPL.
            piLine = 0;
            piStartCol = 0;
            piEndCol = 0;
            return E_NOTIMPL;
        }


        int IVsCompletionSet.GetDescriptionText(int iIndex, out string pbstrDescription)
        {
            // iIndex goes straight into the definitions array, so it must lie in 0..GetCount()-1;
            // the same holds for GetDisplayText and OnCommit.
            pbstrDescription = _Definitions[iIndex].Description;
            return S_OK;
        }

        int IVsCompletionSet.GetBestMatch(string pszSoFar, int iLength, out int piIndex, out UpdateCompletionFlags pdwFlags)
        {
            piIndex = 0;
            pdwFlags = 0;
            return E_NOTIMPL;
        }

        void IVsCompletionSet.Dismiss()
        {
        }

        UpdateCompletionFlags IVsCompletionSet.GetFlags()
        {
            // The set claims none of the SDK's flags (no SDK names a UCS_EXPANDED): no custom matching or commit, no initial extent.
            return 0;
        }

        /// <summary>
        /// The glyph is written into the first element of the caller's piGlyph array.
        /// </summary>
        int IVsCompletionSet.GetDisplayText(int iIndex, out string ppszText, int[] piGlyph)
        {
            ppszText = _Definitions[iIndex].Caption;
            piGlyph[0] = _Definitions[iIndex].ImageIndex;
            return S_OK;
        }

        int IVsCompletionSet.GetImageList(out System.IntPtr phImages)
        {
            phImages = IntPtr.Zero;
            return E_NOTIMPL;
        }

        int IVsCompletionSet.OnCommit(string pszSoFar, int iIndex, bool fSelected, ushort cCommit, out string pbstrCompleteWord)
        {
            pbstrCompleteWord = null;
            if (CodeRush.TextViews.Active == null)
            {
                return E_UNEXPECTED;
            }


            // The UI is hidden before the definition edits the document.
            _InsertionUI.Hide();

            _Definitions[iIndex].Execute(_Document);

            return E_UNEXPECTED;
        }


        int IVsCompletionSet.GetCount()
        {
            return _Definitions.Length;
        }

        #endregion
    }
}
