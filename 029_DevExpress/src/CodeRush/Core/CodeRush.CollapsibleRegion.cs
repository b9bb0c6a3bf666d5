/*
 * Adapts a Visual Studio hidden region to the CollapsibleRegion contract, so callers can collapse
 * or expand it, read its span, read or set its banner text and find its document through one
 * object. No state is cached: every state query asks the region through GetState when it is
 * called. The hrsDefault state is read as collapsed and hrsExpanded as expanded. Collapse and
 * Expand check the current state first and then call SetState, and their parameterless forms make
 * the change undoable.
 */
using System;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.Win32;
using System.Runtime.InteropServices;
using DevExpress.ZenmeRix.Win32;
using HResult = DevExpress.ZenmeRix.Win32.HResult;

namespace DevExpress.CodeRush.Core
{
    internal class VSIPCollapsibleRegion : CollapsibleRegion
    {
        private IVsHiddenRegion _VsHiddenRegion;

        /// <summary>
        /// The region is required, so a null argument throws before any member can use it.
        /// </summary>
        internal VSIPCollapsibleRegion(IVsHiddenRegion region)
            : base()
        {
            if (region == null)
                throw new ArgumentNullException("region");

            _VsHiddenRegion = region;
        }

        internal IVsTextLines BaseBuffer
        {
            get
            {
                IVsTextLines textLines;
                int hr = VsHiddenRegion.GetBaseBuffer(out textLines);
                if (HResult.Failed(hr))
                    return null;
                return textLines;
            }
        }
        /// <summary>
        /// Every member reaches the region through this accessor, which throws
        /// ObjectDisposedException when the field is null rather than letting a null dereference
        /// happen later.
        /// </summary>
        internal IVsHiddenRegion VsHiddenRegion
        {
            get
            {
                if (_VsHiddenRegion == null)
                    throw new ObjectDisposedException("VsHiddenRegion");
                return _VsHiddenRegion;
            }
        }
        /// <summary>
        /// A failed HRESULT becomes a thrown exception here, so Collapsed, Expanded and both their
        /// setters can throw; the raw uint is cast straight to the enum.
        /// </summary>
        private HIDDEN_REGION_STATE GetState()
        {
            uint st;
            int hr = VsHiddenRegion.GetState(out st);
            if (HResult.Failed(hr))
                Marshal.ThrowExceptionForHR(hr);
            return (HIDDEN_REGION_STATE)st;
        }
        public override void Collapse(bool undoable)
        {
            if (Collapsed)
                return;
            // undoable true passes chrDefault and false passes chrNonUndoable; Expand chooses its
            // flag the same way.
            VsHiddenRegion.SetState((uint)HIDDEN_REGION_STATE.hrsDefault, (uint)(undoable ? CHANGE_HIDDEN_REGION_FLAGS.chrDefault : CHANGE_HIDDEN_REGION_FLAGS.chrNonUndoable));
        }
        public override void Collapse()
        {
            Collapse(true);
        }
        public override void Expand(bool undoable)
        {
            if (Expanded)
                return;
            VsHiddenRegion.SetState((uint)HIDDEN_REGION_STATE.hrsExpanded, (uint)(undoable ? CHANGE_HIDDEN_REGION_FLAGS.chrDefault : CHANGE_HIDDEN_REGION_FLAGS.chrNonUndoable));
        }
        public override void Expand()
        {
            Expand(true);
        }
        public override bool Collapsed
        {
            get
            {
                return GetState() == HIDDEN_REGION_STATE.hrsDefault;
            }
            // Acts only when the current state differs and calls the parameterless Collapse or
            // Expand, so a change made through this setter is always undoable.
            set
            {
                if (value)
                {
                    if (GetState() != HIDDEN_REGION_STATE.hrsDefault) // It's NOT Collapsed
                        Collapse();
                }
                else
                {
                    if (GetState() != HIDDEN_REGION_STATE.hrsExpanded) // It's NOT Expanded
                        Expand();
                }
            }
        }
        public override bool Expanded
        {
            get
            {
                return GetState() == HIDDEN_REGION_STATE.hrsExpanded;
            }
            set
            {
                if (value)
                {
                    if (GetState() != HIDDEN_REGION_STATE.hrsExpanded) // It's NOT Expanded
                        Expand();
                }
                else
                {
                    if (GetState() != HIDDEN_REGION_STATE.hrsDefault) // It's NOT Collapsed
                        Collapse();
                }
            }
        }
        public override bool IsValid
        {
            get
            {
                // Only S_OK counts as valid; any other code, including a success code such as
                // S_FALSE, yields false.
                return VsHiddenRegion.IsValid() == HResult.S_OK;
            }
        }
        public override DevExpress.CodeRush.StructuralParser.SourceRange Range
        {
            get
            {
                TextSpan[] hiddenSpan = new TextSpan[1];
                if (HResult.Failed(VsHiddenRegion.GetSpan(hiddenSpan)))
                    Marshal.ThrowExceptionForHR(VsHiddenRegion.GetSpan(hiddenSpan));
                return new StructuralParser.SourceRange(hiddenSpan[0].iStartLine + 1, hiddenSpan[0].iStartIndex + 1, hiddenSpan[0].iEndLine + 1, hiddenSpan[0].iEndIndex + 1);
            }
        }
        public override string Text
        {
            get
            {
                string bannerText;
                int hr = VsHiddenRegion.GetBanner(out bannerText);
                // Yields null when the banner cannot be read, unlike the base class, which returns
                // an empty string.
                if (HResult.Failed(hr))
                    return null;
                return bannerText;
            }
            set
            {
                VsHiddenRegion.SetBanner(value);
            }
        }
        public override TextDocument TextDocument
        {
            get
            {
                // A failed GetBaseBuffer passes null to the lookup, and the as cast yields null
                // when the document found is not a TextDocument.
                return (CodeRush.Documents.FindTextDocument(BaseBuffer) as TextDocument);
            }
        }
    }
}
