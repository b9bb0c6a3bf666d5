/*
 * Works with Visual Studio text-layer and line markers through a document's VS text buffer and the
 * active text view. It adds and invalidates tooltip-hiding line markers over a CodeRush source
 * range, finding their marker type ID through a registered GUID. For a hidden region it translates
 * the region's span from the base buffer into the view's top layer, looks for exactly one stencil
 * marker there and changes that marker's visual style. Each step checks its HRESULT or null result
 * and stops quietly at the first failure, returning null or doing nothing.
 */
using System;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Refactor_VBPropertyCollapse
{
    static class VsMarker
    {
        const int INT_MARKERTYPE = 1364546376;

        /// <summary>
        /// Follows the chain from buffer to text lines to active view to top layer, stopping with
        /// null at the first step that fails, and then enumerates the markers of that layer.
        /// </summary>
        internal static IVsTextLayerMarker Get(TextDocument textDocument, TextSpan span)
        {
            ITextBuffer textBuffer = textDocument as ITextBuffer;
            if (textBuffer == null)
                return null;
            IVsTextLines vsTextLines = Text.GetLines(textBuffer);
            if (vsTextLines == null)
                return null;
            IVsTextManager vsTextManager = Services.Query<SVsTextManager, IVsTextManager>();
            if (vsTextManager == null)
                return null;
            IVsTextView vsTextView;
            // Passing 0 as the first argument means the view does not need to have focus.
            if (HResult.Failed(vsTextManager.GetActiveView(0, (IVsTextBuffer)vsTextLines, out vsTextView)) || vsTextView == null)
                return null;
            IVsLayeredTextView layeredTextView = vsTextView as IVsLayeredTextView;
            if (layeredTextView == null)
                return null;
            IVsTextLayer topLayer;
            if (HResult.Failed(layeredTextView.GetTopmostLayer(out topLayer)) || topLayer == null)
                return null;
            IVsEnumLayerMarkers enumMarkers;
            if (HResult.Failed(topLayer.EnumLayerMarkers(0, 0, 0, 0, 0, 3u, out enumMarkers)) || enumMarkers == null)
                return null;
            int num;
            if (HResult.Failed(enumMarkers.GetCount(out num)))
                return null;
            for (int i = 0; i < num; i++)
            {
                IVsTextLayerMarker layerMarker;
                if (HResult.Failed(enumMarkers.Next(out layerMarker)) || layerMarker == null)
                    continue;
                int type;
                layerMarker.GetType(out type);
                uint visualStyle;
                layerMarker.GetVisualStyle(out visualStyle);
            }
            return null;
        }

        /// <summary>
        /// Converts both ends of the span from deeperLayer coordinates into layer coordinates. If
        /// either conversion fails, the whole result is Span.Empty, which callers test with
        /// Span.IsEmpty.
        /// </summary>
        private static TextSpan TranslateSpan(TextSpan span, IVsTextLayer deeperLayer, IVsTextLayer layer)
        {
            // Span in deeper layer to span in parent layer
            TextSpan translatedSpan = new TextSpan();
            if (HResult.Failed(layer.DeeperLayerLineIndexToLocal(0, deeperLayer, span.iStartLine, span.iStartIndex, out translatedSpan.iStartLine, out translatedSpan.iStartIndex)))
                return Span.Empty;
            if (HResult.Failed(layer.DeeperLayerLineIndexToLocal(0, deeperLayer, span.iEndLine, span.iEndIndex, out translatedSpan.iEndLine, out translatedSpan.iEndIndex)))
                return Span.Empty;
            return translatedSpan;
        }

        /// <summary>
        /// Finds the stencil marker that the active view draws for a hidden region, working in
        /// top-layer coordinates because the region's span is given in its base buffer.
        /// </summary>
        private static IVsTextLayerMarker GetHiddenRegionMarker(IVsHiddenRegion hiddenRegion)
        {
            if (hiddenRegion == null)
                return null;
            IVsTextLines vsTextLines;
            if (HResult.Failed(hiddenRegion.GetBaseBuffer(out vsTextLines)) || vsTextLines == null)
                return null;
            IVsTextLayer textLayer = vsTextLines as IVsTextLayer;
            if (textLayer == null)
                return null;
            IVsTextManager vsTextManager = Services.Query<SVsTextManager, IVsTextManager>();
            if (vsTextManager == null)
                return null;
            IVsTextView vsTextView;
            if (HResult.Failed(vsTextManager.GetActiveView(0, (IVsTextBuffer)vsTextLines, out vsTextView)) || vsTextView == null)
                return null;
            IVsLayeredTextView layeredTextView = vsTextView as IVsLayeredTextView;
            if (layeredTextView == null)
                return null;
            IVsTextLayer topLayer;
            if (HResult.Failed(layeredTextView.GetTopmostLayer(out topLayer)) || topLayer == null)
                return null;
            TextSpan[] spans = new TextSpan[1];
            if (HResult.Failed(hiddenRegion.GetSpan(spans)))
                return null;
            TextSpan translatedSpan = TranslateSpan(spans[0], textLayer, topLayer);
            if (Span.IsEmpty(translatedSpan))
                return null;
            uint state;
            if (HResult.Failed(hiddenRegion.GetState(out state)))
                return null;
            // State 0 selects the plain stencil marker type, and any other state selects the
            // "selected" variant.
            MARKERTYPE markerType = state == 0 ? MARKERTYPE.MARKER_EXSTENCIL : MARKERTYPE.MARKER_EXSTENCIL_SELECTED;
            IVsEnumLayerMarkers enumMarkers;
            if (HResult.Failed(topLayer.EnumLayerMarkers(translatedSpan.iStartLine, translatedSpan.iStartIndex, translatedSpan.iEndLine, translatedSpan.iEndIndex, (int)markerType, 32u, out enumMarkers)) || enumMarkers == null)
                return null;
            int cnt;
            // Accepts only a single match; zero markers or several in the span give null, so no
            // marker is picked by guesswork.
            if (HResult.Failed(enumMarkers.GetCount(out cnt)) || cnt != 1)
                return null;
            IVsTextLayerMarker marker;
            if (HResult.Failed(enumMarkers.Next(out marker)))
                return null;
            return marker;
        }

        /// <summary>
        /// Returns -1 when there is no text manager or the GUID has no registered type; callers
        /// treat -1 as a signal to do nothing.
        /// </summary>
        private static int GetMarkerId(Guid markerGuid)
        {
            IVsTextManager vsTextManager = Services.Query<SVsTextManager, IVsTextManager>();
            if (vsTextManager == null)
                return -1;
            int id;
            if (HResult.Succeeded(vsTextManager.GetRegisteredMarkerTypeID(ref markerGuid, out id)))
                return id;
            return -1;
        }

        private static int GetToolTipHidingMarkerId()
        {
            return GetMarkerId(new Guid("{7988F4EF-2A99-4ec1-8245-757338A8B6AF}"));
        }

        /// <summary>
        /// Creates a line marker of the tooltip-hiding type over the range. Its client offers no
        /// tip text and no commands.
        /// </summary>
        internal static void AddToolTipHidingMarker(TextDocument textDocument, DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            int cmd = GetToolTipHidingMarkerId();
            if (cmd == -1)
                return;
            IVsTextLines vsTextLines = Text.GetLines(textDocument);
            if (vsTextLines == null)
                return;
            // ZenmeRix ranges are 1-based, but the VS buffer uses 0-based lines and columns, hence
            // the -1 on each coordinate.
            vsTextLines.CreateLineMarker(cmd, range.Start.Line - 1, range.Start.Offset - 1, range.End.Line - 1, range.End.Offset - 1, new TextMarkerClient(), null);
        }

        /// <summary>
        /// Invalidates every tooltip-hiding marker that the buffer reports within the range,
        /// converting coordinates to 0-based as AddToolTipHidingMarker does. A failed enumeration
        /// or a count of zero leaves the buffer untouched.
        /// </summary>
        internal static void RemoveToolTipHidingMarker(TextDocument textDocument, DevExpress.CodeRush.StructuralParser.SourceRange range)
        {
            int markerId = GetToolTipHidingMarkerId();
            if (markerId == -1)
                return;
            IVsTextLines vsTextLines = Text.GetLines(textDocument);
            if (vsTextLines == null)
                return;
            IVsEnumLineMarkers vsEnumLineMarkers;
            if (HResult.Failed(vsTextLines.EnumMarkers(range.Start.Line - 1, range.Start.Offset - 1, range.End.Line - 1, range.End.Offset - 1, markerId, 32u, out vsEnumLineMarkers)) || vsEnumLineMarkers == null)
                return;
            int count;
            if (HResult.Failed(vsEnumLineMarkers.GetCount(out count)) || count == 0)
                return;
            for (int i = 0; i < count; i++)
            {
                IVsTextLineMarker textLineMarker;
                // A failed Next skips that position, and the loop still runs count times.
                if (HResult.Succeeded(vsEnumLineMarkers.Next(out textLineMarker)))
                    if (textLineMarker != null)
                        textLineMarker.Invalidate();
            }
        }

        /// <summary>
        /// Gives the region's stencil marker visual style 128; nothing happens unless exactly one
        /// marker was found.
        /// </summary>
        internal static void HideRegionMarker(IVsHiddenRegion hiddenRegion)
        {
            if (hiddenRegion == null)
                return;
            IVsTextLayerMarker textLineMarker = GetHiddenRegionMarker(hiddenRegion);
            if (textLineMarker == null)
                return;
            textLineMarker.SetVisualStyle(128u);
        }

        /// <summary>
        /// Leaves regions whose state equals hrsHidden (1) alone. Any other state, for example 0,
        /// has its marker restyled. If the state cannot be read, nothing happens.
        /// </summary>
        public static void HideRegionMarkerIfNeeded(IVsHiddenRegion hiddenRegion)
        {
            if (hiddenRegion == null)
                return;
            uint state;
            if (HResult.Failed(hiddenRegion.GetState(out state)))
                return;
            const uint hrsHidden = 1u;
            if (state == hrsHidden)
                return;
            VsMarker.HideRegionMarker(hiddenRegion);
        }

        /// <summary>
        /// A passive marker client: it offers no commands, returns S_FALSE for tip text, accepts
        /// marker changes with S_OK and ignores buffer events.
        /// </summary>
        class TextMarkerClient : IVsTextMarkerClient
        {
            const int E_NOTIMPL = unchecked((int)0x80004001);
            const int S_FALSE = 1;
            const int S_OK = 0;

            #region IVsTextMarkerClient Members
            int IVsTextMarkerClient.ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
            {
                return E_NOTIMPL;
            }

            int IVsTextMarkerClient.GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf)
            {
                return E_NOTIMPL;
            }

            int IVsTextMarkerClient.GetTipText(IVsTextMarker pMarker, string[] pbstrText)
            {
                // S_FALSE tells the caller that this client supplies no tip text.
                return S_FALSE;
            }

            void IVsTextMarkerClient.MarkerInvalidated()
            {
            }

            int IVsTextMarkerClient.OnAfterMarkerChange(IVsTextMarker pMarker)
            {
                return S_OK;
            }

            void IVsTextMarkerClient.OnAfterSpanReload()
            {
            }

            void IVsTextMarkerClient.OnBeforeBufferClose()
            {
            }

            void IVsTextMarkerClient.OnBufferSave(string pszFileName)
            {
            }
            #endregion
        }
    }
}
