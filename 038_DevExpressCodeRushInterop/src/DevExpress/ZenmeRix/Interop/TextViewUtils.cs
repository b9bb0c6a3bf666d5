namespace DevExpress.ZenmeRix.Interop
{
    using System;
    using DevExpress.ZenmeRix.Common;
    using Microsoft.VisualStudio.TextManager.Interop;

    /// <summary>The IDE text view's queries with their failure as None.</summary>
    public static class TextViewUtils
    {
        public static Option<IVsTextLines> GetBuffer(IVsTextView view)
        {
            IVsTextLines buffer;
            if (view == null || view.GetBuffer(out buffer) < 0 || buffer == null)
                return Option<IVsTextLines>.None;
            return Option<IVsTextLines>.Some(buffer);
        }
        /// <summary>The top text layer of a layered view: what the view shows, collapsed regions and all.</summary>
        public static Option<IVsTextLayer> GetTopLayer(IVsTextView view)
        {
            IVsLayeredTextView layered = view as IVsLayeredTextView;
            IVsTextLayer layer;
            if (layered == null || layered.GetTopmostLayer(out layer) < 0 || layer == null)
                return Option<IVsTextLayer>.None;
            return Option<IVsTextLayer>.Some(layer);
        }
    }

    /// <summary>The IDE text buffer's queries with their failure as None.</summary>
    public static class TextBufferUtils
    {
        public static Option<Guid> GetLanguageServiceID(IVsTextLines buffer)
        {
            Guid id;
            if (buffer == null || buffer.GetLanguageServiceID(out id) < 0)
                return Option<Guid>.None;
            return Option<Guid>.Some(id);
        }
    }

    /// <summary>Queries of a text layer.</summary>
    public static class TextLayerUtils
    {
        /// <summary>
        /// True when the buffer's line and index show in the layer: mapped into the layer and back,
        /// a visible point comes back as itself, while a point inside a collapsed region comes back
        /// as the region's start.
        /// </summary>
        public static bool IsVisibleInLayer(IVsTextLayer layer, int line, int index)
        {
            if (layer == null)
                return true;
            int localLine, localIndex, baseLine, baseIndex;
            if (layer.BaseLineIndexToLocal(line, index, out localLine, out localIndex) < 0)
                return false;
            if (layer.LocalLineIndexToBase(localLine, localIndex, out baseLine, out baseIndex) < 0)
                return false;
            return baseLine == line && baseIndex == index;
        }
    }
}
