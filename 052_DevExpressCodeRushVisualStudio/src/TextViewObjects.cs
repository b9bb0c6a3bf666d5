/*
 * Per-view container that wraps a Visual Studio text view in a CRTextView and starts a
 * TextViewEventsListener for it. It keeps one adornment layer per layer name, created on first
 * request, and serves both holders and visualizers from that same layer entry. An adornment map
 * that links adornments to their visuals is created lazily. Close tears everything down: it closes
 * every layer, clears the map, stops the listener and unregisters the view's events.
 */
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.Adornments;
using DevExpress.CodeRush.VisualStudio.Events;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.VisualStudio {
    class TextViewObjects : ITextViewObjects {
        internal const string PropertyName = "TextViewObjects";
        readonly CRTextView textView;
        /// <summary>
        /// Layers keyed by layer name. Entries are added by GetAdornmentsHolder and
        /// GetAdornmentsVisualizer and removed only by Close.
        /// </summary>
        readonly Dictionary<string, AdornmentLayerBase> wpfLayers;
        readonly IAdornmentServices adornmentService;
        TextViewAdornmentMap wpfTextViewAdornmentMap;
        TextViewEventsListener events;

        public TextViewObjects(IVsTextView vsView, IWpfTextView wpfTextView, IVSEvents vsEvents, IAdornmentServices adornmentService) {
            this.textView = new CRTextView(vsView, wpfTextView, vsEvents);
            this.wpfLayers = new Dictionary<string, AdornmentLayerBase>();
            this.adornmentService = adornmentService;

            VSServices services = VSServices.Instance;
            this.events = new TextViewEventsListener(services, vsEvents, vsView);
            // The listener runs from construction until Close, which stops it and drops it.
            this.events.Start();
        }

        public void Close() {
            foreach (AdornmentLayerBase adornmentLayer in this.wpfLayers.Values) adornmentLayer.Close();
            this.wpfLayers.Clear();
            if (this.wpfTextViewAdornmentMap != null) this.wpfTextViewAdornmentMap.Clear();
            // The null check and reset let Close run more than once without stopping the listener
            // twice. The text view's events are still unregistered on every call.
            if (this.events != null) {
                this.events.Stop();
                this.events = null;
            }
            this.textView.UnregisterEvents();
        }

        public TextViewAdornmentMap AdornmentMap {
            get {
                if (this.wpfTextViewAdornmentMap == null)
                    this.wpfTextViewAdornmentMap = new TextViewAdornmentMap();
                return this.wpfTextViewAdornmentMap;
            }
        }

        /// <summary>
        /// Returns the holder of the named layer. When the name is new, it first creates and
        /// registers a WpfTextViewAdornmentLayer, so a later visualizer request for the same name
        /// reaches the same layer.
        /// </summary>
        public IAdornmentsHolder GetAdornmentsHolder(string layerName) {
            AdornmentLayerBase adornmentLayer;
            if (!this.wpfLayers.TryGetValue(layerName, out adornmentLayer)) {
                adornmentLayer = new WpfTextViewAdornmentLayer(this.adornmentService, textView, layerName);
                this.wpfLayers.Add(layerName, adornmentLayer);
            }
            return adornmentLayer.Holder;
        }

        public IAdornmentVisualizer GetAdornmentsVisualizer(string layerName) {
            AdornmentLayerBase adornmentLayer;
            if (!this.wpfLayers.TryGetValue(layerName, out adornmentLayer)) {
                adornmentLayer = new WpfTextViewAdornmentLayer(this.adornmentService, textView, layerName);
                this.wpfLayers.Add(layerName, adornmentLayer);
            }
            return adornmentLayer.Visualizer;
        }

        public IEnumerable<TextViewAdornment> GetAllAdornments() {
            // Copies the layers into an array first, so this lazy enumeration does not fail if a
            // layer is added while a caller is still iterating.
            var layers = wpfLayers.Values.ToArray();
            foreach (var layer in layers) {
                var holder = layer.Holder;
                if (holder == null) continue;
                foreach (var adornment in holder.GetAllAdornments()) {
                    yield return adornment;
                }
            }
        }
        public void ProcessMouseDown(EditorMouseEventArgs e) {
            foreach (var adornment in GetAllAdornments()) {
                // Reads the map field directly rather than AdornmentMap, so no map is created
                // here; when there is no map, every adornment is skipped.
                var interactive = wpfTextViewAdornmentMap?.GetVisual(adornment) as IMouseSensitive;
                if (interactive == null) continue;
                // Any visual that already processed the mouse-down cancels the editor's event.
                // Each flag is then reset, so it affects only the current click.
                if (interactive.MouseDownWasProcessed)
                    e.Cancel = true;
                interactive.MouseDownWasProcessed = false;
            }
        }
        public CRTextView CRTextView {
            get {
                return textView;
            }
        }
        public DevExpress.CodeRush.TextEditor.ITextView TextView {
            get {
                return textView;
            }
        }
        public IVsTextView VsTextView {
            get {
                return textView.VisualStudioTextView;
            }
        }
        public Microsoft.VisualStudio.Text.Editor.IWpfTextView WpfTextView {
            get {
                return textView.VisualStudioWpfTextView;
            }
        }
    }
}
