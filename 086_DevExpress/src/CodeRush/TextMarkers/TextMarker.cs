/*
 * Wraps one Visual Studio line marker placed over a source range and serves as its marker client,
 * so the editor calls back into it on invalidation, span changes, buffer reload and close. The
 * constructor resolves the numeric marker type through TextMarkerFactory and creates the marker,
 * converting the 1-based SourceRange into the 0-based coordinates the buffer uses. Show and Hide
 * toggle one visual style bit and, when UseTextClassification is on, add or drop a text
 * classification; classificationRange records what was registered so exactly that range is removed
 * later. Release detaches the client, invalidates the marker and raises Released, after which
 * IsReleased is true and Range returns Empty.
 */
using System;

namespace DevExpress.CodeRush.TextMarkers
{
    using DevExpress.CodeRush.Common;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Diagnostics;
    using DevExpress.CodeRush.Diagnostics.Core;
    using DevExpress.CodeRush.Shell;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Win32;
    using Microsoft.VisualStudio.TextManager.Interop;

    internal class TextMarker : IVsTextMarkerClient, ITextMarker
    {
        /// <summary>
        /// Standard COM not-implemented HRESULT, returned by the two marker command callbacks
        /// below.
        /// </summary>
        private const int E_NOTIMPL = unchecked((int)0x80004001);

        /// <summary>
        /// Range currently registered with the classification engine, or Empty when none is;
        /// SetTextClassification registers only while this is Empty, and RemoveTextClassification
        /// resets it to Empty even if the engine throws.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.SourceRange classificationRange = DevExpress.CodeRush.StructuralParser.SourceRange.Empty;
        /// <summary>
        /// Null after Release, and also when the buffer refused to create the marker, so IsReleased
        /// is true in both cases; every member that calls into the marker checks this first.
        /// </summary>
        private IVsTextLineMarker m_Marker;
        private string m_TooltipText;
        private bool _PreventToolTipShowing;
        /// <summary>
        /// Numeric type id from the text manager, or 0 when the lookup failed; used to create the
        /// marker, to read the display name and to unregister the type.
        /// </summary>
        private int _MarkerType;
        private TextMarkerType _TextMarkerType;
        private string fileName;

        /// <summary>
        /// UseTextClassification is forced false before the classification service is told about
        /// this marker, so that first update always sees classification off; the factory may switch
        /// it on only after construction returns.
        /// </summary>
        public TextMarker(IVsTextLines buffer, TextMarkerType textMarkerType, DevExpress.CodeRush.StructuralParser.SourceRange range, string fileName)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            this.fileName = fileName;
            this._TextMarkerType = textMarkerType;
            // If the lookup fails this is 0, and marker creation still goes ahead with that value.
            this._MarkerType = DevExpress.CodeRush.TextMarkers.TextMarkerFactory.GetMarkerType(textMarkerType);
            this.m_Marker = this.CreateTextLineMarker(buffer, this._MarkerType, range);
            this.UseTextClassification = false;
            if (DevExpress.CodeRush.Core.CodeRush.TextClassification != null)
            {
                DevExpress.CodeRush.Core.CodeRush.TextClassification.UpdateMarkerClassification(this);
            }
        }

        private IVsTextLineMarker CreateTextLineMarker(IVsTextLines buffer, int markerType, DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            int nStartLine = range.Start.Line - 1;
            int nStartIndex = range.Start.Offset - 1;
            int nEndLine = range.End.Line - 1;
            int nEndIndex = range.End.Offset - 1;
            // One-element array is the interop form for a COM interface returned through an out
            // parameter.
            IVsTextLineMarker[] ppMarker = new IVsTextLineMarker[1];
            int nHResult = buffer.CreateLineMarker(markerType, nStartLine, nStartIndex, nEndLine, nEndIndex, this, ppMarker);
            if (HResult.Failed(nHResult))
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLines.CreateLineMarker( iMarkerType = {1}, iStartLine = {2}, iStartIndex = {3}, iEndLine = {4}, iEndIndex = {5} ).", new object[] { nHResult, markerType, nStartLine, nStartIndex, nEndLine, nEndIndex });
                // Returning null leaves this object without an editor marker; Show, Hide and
                // Release then do nothing and Range returns Empty.
                return null;
            }
            return ppMarker[0];
        }

        /// <summary>
        /// Registers only once per cycle: while nothing is registered and classification is
        /// enabled. The live Range is read at this moment, so after edits it reflects where the
        /// marker has moved; an Empty range is not registered and leaves classificationRange Empty,
        /// so a later call can retry.
        /// </summary>
        private void SetTextClassification()
        {
            if (this.classificationRange.IsEmpty && this.UseTextClassification)
            {
                if ((DevExpress.CodeRush.Core.CodeRush.TextClassification != null) && (DevExpress.CodeRush.Core.CodeRush.TextClassification.Engine != null))
                {
                    this.classificationRange = this.Range;
                    if (!this.classificationRange.IsEmpty)
                    {
                        DevExpress.CodeRush.Core.CodeRush.TextClassification.Engine.SetTextClassification(this.fileName, this.classificationRange, this._TextMarkerType);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the range recorded at registration rather than the current Range, so the removal
        /// matches what was set even if the marker has moved since; clearing in finally keeps a
        /// throwing engine from blocking later registration.
        /// </summary>
        private void RemoveTextClassification()
        {
            if (this.UseTextClassification && !this.classificationRange.IsEmpty)
            {
                try
                {
                    if ((DevExpress.CodeRush.Core.CodeRush.TextClassification != null) && (DevExpress.CodeRush.Core.CodeRush.TextClassification.Engine != null))
                    {
                        DevExpress.CodeRush.Core.CodeRush.TextClassification.Engine.RemoveTextClassification(this.fileName, this.classificationRange, this._TextMarkerType);
                    }
                }
                finally
                {
                    this.classificationRange = DevExpress.CodeRush.StructuralParser.SourceRange.Empty;
                }
            }
        }

        int IVsTextMarkerClient.ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
        {
            return E_NOTIMPL;
        }

        int IVsTextMarkerClient.GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf)
        {
            return E_NOTIMPL;
        }

        /// <summary>
        /// Reports success with the output untouched when there is no text or tooltips are
        /// suppressed; the argument check runs only when text will be written, and it requires
        /// exactly one slot.
        /// </summary>
        int IVsTextMarkerClient.GetTipText(IVsTextMarker pMarker, string[] pbstrText)
        {
            if (string.IsNullOrEmpty(this.m_TooltipText) || this.PreventToolTipShowing)
            {
                return 0;
            }
            if ((pbstrText == null) || (pbstrText.Length != 1))
            {
                return HResult.E_INVALIDARG;
            }
            pbstrText[0] = this.m_TooltipText;
            return 0;
        }

        /// <summary>
        /// Classification is dropped before listeners are told, so Invalidated handlers already see
        /// it removed.
        /// </summary>
        void IVsTextMarkerClient.MarkerInvalidated()
        {
            this.RemoveTextClassification();
            this.OnInvalidated();
        }

        /// <summary>
        /// When the marker has moved or resized, re-registers: remove the recorded range, then
        /// register the current one. Nothing happens when no range is registered, so a hidden
        /// marker stays unclassified.
        /// </summary>
        int IVsTextMarkerClient.OnAfterMarkerChange(IVsTextMarker pMarker)
        {
            if (this.UseTextClassification && ((!this.classificationRange.IsEmpty && (this.classificationRange != this.Range))))
            {
                this.RemoveTextClassification();
                this.SetTextClassification();
            }
            return 0;
        }

        /// <summary>
        /// Same re-registration as after a marker change, done before SpanReloaded is raised so
        /// handlers see the updated classification.
        /// </summary>
        void IVsTextMarkerClient.OnAfterSpanReload()
        {
            if (this.UseTextClassification && !this.classificationRange.IsEmpty && this.classificationRange != this.Range)
            {
                this.RemoveTextClassification();
                this.SetTextClassification();
            }
            this.OnSpanReloaded();
        }

        void IVsTextMarkerClient.OnBeforeBufferClose()
        {
            this.OnBeforeBufferClose();
        }

        void IVsTextMarkerClient.OnBufferSave(string pszFileName)
        {
        }

        /// <summary>
        /// Each On helper raises its event only when a handler is attached, with the marker as
        /// sender and EventArgs.Empty.
        /// </summary>
        protected void OnReleased()
        {
            if (this.Released != null)
            {
                this.Released(this, EventArgs.Empty);
            }
        }

        protected void OnInvalidated()
        {
            if (this.Invalidated != null)
            {
                this.Invalidated(this, EventArgs.Empty);
            }
        }

        protected void OnSpanReloaded()
        {
            if (this.SpanReloaded != null)
            {
                this.SpanReloaded(this, EventArgs.Empty);
            }
        }

        protected void OnBeforeBufferClose()
        {
            if (this.BeforeBufferClose != null)
            {
                this.BeforeBufferClose(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads the current visual flags, clears bit 128 and writes them back, keeping every other
        /// bit: 146 becomes 18. Classification is added only after the style write succeeds; a
        /// failed read or write is logged and changes nothing else.
        /// </summary>
        public void Show()
        {
            if (this.m_Marker == null)
            {
                return;
            }
            uint pdwVisualFlags;
            int nHResult = this.m_Marker.GetVisualStyle(out pdwVisualFlags);
            if (HResult.Failed(nHResult))
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.GetVisualStyle().", new object[] { nHResult });
            }
            else
            {
                pdwVisualFlags = pdwVisualFlags & ~128U;
                nHResult = this.m_Marker.SetVisualStyle(pdwVisualFlags);
                if (HResult.Failed(nHResult))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.SetVisualStyle().", new object[] { nHResult });
                }
                else
                {
                    this.SetTextClassification();
                }
            }
        }

        /// <summary>
        /// Mirror of Show: sets bit 128, so 18 becomes 146, and removes classification only after
        /// the new style is applied.
        /// </summary>
        public void Hide()
        {
            if (this.m_Marker == null)
            {
                return;
            }
            uint pdwVisualFlags;
            int nHResult = this.m_Marker.GetVisualStyle(out pdwVisualFlags);
            if (HResult.Failed(nHResult))
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.GetVisualStyle().", new object[] { nHResult });
            }
            else
            {
                pdwVisualFlags = pdwVisualFlags | 128U;
                nHResult = this.m_Marker.SetVisualStyle(pdwVisualFlags);
                if (HResult.Failed(nHResult))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.SetVisualStyle().", new object[] { nHResult });
                }
                else
                {
                    this.RemoveTextClassification();
                }
            }
        }

        /// <summary>
        /// Classification is removed first, then the client is unadvised so this object stops
        /// receiving callbacks before the marker is invalidated. m_Marker is nulled before Released
        /// fires, so handlers already see IsReleased true; a second call does nothing.
        /// </summary>
        public void Release()
        {
            if (this.m_Marker != null)
            {
                this.RemoveTextClassification();
                this.m_Marker.UnadviseClient();
                this.m_Marker.Invalidate();
                this.m_Marker = null;
                this.OnReleased();
            }
        }

        /// <summary>
        /// Asks the classification engine to drop this marker's numeric type for the buffer the
        /// marker lives in; returns quietly when released, when no engine exists, or when the
        /// buffer cannot be read.
        /// </summary>
        public void UnregisterMarkerType()
        {
            if (this.m_Marker != null)
            {
                if ((DevExpress.CodeRush.Core.CodeRush.TextClassification != null) && (DevExpress.CodeRush.Core.CodeRush.TextClassification.Engine != null))
                {
                    IVsTextLines textBuffer;
                    int hResult = this.m_Marker.GetLineBuffer(out textBuffer);
                    if (HResult.Failed(hResult))
                    {
                        return;
                    }
                    DevExpress.CodeRush.Core.CodeRush.TextClassification.Engine.RemoveMarkerTypeFromVS(textBuffer, this._MarkerType);
                }
            }
        }

        /// <summary>
        /// Reads the display name of the registered marker type from the text manager rather than
        /// from a field; each failing step logs and returns an empty string instead of throwing.
        /// </summary>
        public string GetDisplayName()
        {
            IVsTextMarkerType type;
            IVsTextManager service = DevExpress.CodeRush.Shell.Services.GetService<SVsTextManager, IVsTextManager>();
            if (service == null)
            {
                Log.SendMsg("Can't get IVsTextManager instance, this happens when DevExpress.CodeRush.Library is not registered properly!");
                return string.Empty;
            }
            int markerTypeInterface = service.GetMarkerTypeInterface(this._MarkerType, out type);
            if (HResult.Failed(markerTypeInterface))
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextManager.GetMarkerTypeInterface().", new object[] { markerTypeInterface });
                return string.Empty;
            }
            if (type == null)
            {
                Log.SendErrorWithStackTrace("IVsTextManager.GetMarkerTypeInterface() returned null IVsTextMarkerType.");
                return string.Empty;
            }
            string pbstrName;
            markerTypeInterface = type.GetDisplayName(out pbstrName);
            if (HResult.Failed(markerTypeInterface))
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextMarkerType.GetDisplayName().", new object[] { markerTypeInterface });
                return string.Empty;
            }
            return pbstrName;
        }

        /// <summary>
        /// The getter reads the live span from the editor, which follows edits, and converts it
        /// back to 1-based SourceRange; after release or on failure it returns Empty.
        /// </summary>
        public DevExpress.CodeRush.StructuralParser.SourceRange Range
        {
            get
            {
                if (this.m_Marker == null)
                {
                    Log.SendErrorWithStackTrace("Attempted to get the range of a marker that has already been released.");
                    return DevExpress.CodeRush.StructuralParser.SourceRange.Empty;
                }
                TextSpan[] pSpans = new TextSpan[1];
                int hResult = this.m_Marker.GetCurrentSpan(pSpans);
                if (HResult.Failed(hResult))
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.GetCurrentSpan().", new object[] { hResult });
                    return DevExpress.CodeRush.StructuralParser.SourceRange.Empty;
                }
                return DevExpress.CodeRush.Shell.VsUtils.ToSourceRange(pSpans[0]);
            }
            set
            {
                if (this.m_Marker == null)
                {
                    Log.SendErrorWithStackTrace("Attempted to set the range of a marker that has already been released.");
                }
                else
                {
                    // Same 1-based to 0-based shift as CreateTextLineMarker; a failed reset is
                    // only logged and the marker keeps its old span.
                    int nStartLine = value.Start.Line - 1;
                    int nStartIndex = value.Start.Offset - 1;
                    int nEndLine = value.End.Line - 1;
                    int nEndIndex = value.End.Offset - 1;
                    int hResult = this.m_Marker.ResetSpan(nStartLine, nStartIndex, nEndLine, nEndIndex);
                    if (HResult.Failed(hResult))
                    {
                        Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.ResetSpan().", new object[] { hResult });
                    }
                }
            }
        }

        /// <summary>
        /// This is the text GetTipText hands to the editor; null or empty means no tooltip.
        /// </summary>
        public string TooltipText
        {
            get
            {
                return this.m_TooltipText;
            }
            set
            {
                if (this.m_TooltipText != value)
                {
                    this.m_TooltipText = value;
                }
            }
        }

        /// <summary>
        /// When true, GetTipText supplies no text even if TooltipText is set.
        /// </summary>
        public bool PreventToolTipShowing
        {
            get
            {
                return this._PreventToolTipShowing;
            }
            set
            {
                this._PreventToolTipShowing = value;
            }
        }

        public bool IsReleased
        {
            get
            {
                return (this.m_Marker == null);
            }
        }

        /// <summary>
        /// The raw IVsTextLineMarker as an object, null after release.
        /// </summary>
        public object MarkerObject
        {
            get
            {
                return this.m_Marker;
            }
        }

        public event EventHandler BeforeBufferClose;

        public event EventHandler Invalidated;

        public event EventHandler Released;

        public event EventHandler SpanReloaded;

        public TextMarkerType TextMarkerType
        {
            get
            {
                return this._TextMarkerType;
            }
        }

        /// <summary>
        /// Both SetTextClassification and RemoveTextClassification require this; removal is skipped
        /// while it is false, so a range registered earlier stays registered if this is switched
        /// off first.
        /// </summary>
        public bool UseTextClassification { get; set; }
    }
}
