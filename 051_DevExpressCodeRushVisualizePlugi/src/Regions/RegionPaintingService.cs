/*
 * Draws region adornments in open editor documents. Start builds a language-to-searcher map from
 * the imported searchers, reads the "Neutral" options, subscribes to option changes and turns the
 * feature on when the options allow it. Enabling hooks the adornment service's decorate event and
 * the theme and font events, then redraws every open document; disabling unhooks them and strips
 * this feature's adornments. Each decoration pass picks a searcher by file language, asks it for
 * regions in the visible spans and replaces the old adornments under a lock that Disable also
 * takes. The drawingOptions field is rebuilt from options and editor font and colors, and every
 * pass reads it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Regions;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.VisualizePlugins.Regions.Adornments;
using DevExpress.CodeRush.VisualizePlugins.Regions.Options;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.Regions
{
    [Export(typeof(IStartable))]
    internal sealed class RegionPaintingService : IStartable
    {
        /// <summary>
        /// Key passed to the RemoveFeatureAdornments calls, which clear this feature's adornments
        /// before a redraw and on disable.
        /// </summary>
        public const string FeatureName = "Region Painting";
        /// <summary>
        /// Serializes adornment removal and insertion between decoration passes and Disable. Those
        /// passes can arrive from the async decorate event and from the theme-change task.
        /// </summary>
        private object adornmentSyncObject = new object();
        [Import]
        internal ITextDocumentServices DocumentServices;
        [Import]
        internal IOptionsStorageService OptionsService;
        [Import]
        internal ITextViewAdornmentServices textViewAdornmentServices;
        [ImportMany]
        internal List<RegionSearcher> regionSearchers;
        /// <summary>
        /// Filled in Start, keyed by each searcher's Language; GetSearcher relies on Start having
        /// run first.
        /// </summary>
        private Dictionary<string, RegionSearcher> searcherToLanguagMap;

        public RegionPaintingService()
        {
        }

        /// <summary>
        /// The last argument is true only for the Roslyn painting type. DecorateTextDocument reads
        /// it as UseNewDrawing to choose the start/end adornment pair over the span-wide pair.
        /// </summary>
        private void UpdateDrawingOptions(RegionPaintingOptions options)
        {
            drawingOptions = new RegionDrawingOptions(options, FontAndColorServices.EditorFont, FontAndColorServices.EditorFontSize,
                                                        FontAndColorServices.EditorBackgroundBrush.Color, options.RegionPaintingType == RegionPaintingType.Roslyn);
        }

        private void OptionsService_OptionsChanged(object sender, OptionsChangedEventArgs args)
        {
            try
            {
                // The event fires for other option types too; a null result means the change is
                // not for region painting.
                var options = args.Get<RegionPaintingOptions>();
                if (options == null)
                    return;
                var newEnabled = options.Enabled;
                // Redraw only when the feature is or becomes enabled; on a switch to disabled,
                // SetEnabled calls Disable, which removes the adornments.
                if (newEnabled)
                {
                    UpdateDrawingOptions(options);
                    UpdateOpenedDocuments();
                }
                // SetEnabled does nothing when the state is unchanged, so repeated option saves do
                // not re-subscribe handlers.
                SetEnabled(newEnabled);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        private void UpdateOpenedDocuments()
        {
            IEnumerable<ITextDocument> docs = DocumentServices.GetAllOpenedDocuments();
            foreach (ITextDocument doc in docs)
            {
                var views = doc.GetAllViews();
                var spans = new List<TextSpan>();
                foreach (var view in views)
                {
                    var visibleSpan = view.GetVisibleSpan();
                    spans.Add(visibleSpan);
                }
                // Every adornment of this feature is removed from the whole document, not just the
                // visible part, before it is decorated again.
                doc.RemoveFeatureAdornments(FeatureName);
                DecorateTextDocument(doc, spans);
            }

        }

        /// <summary>
        /// Returns null when the path maps to no known language or no searcher is registered for
        /// it; DecorateTextDocument then leaves the document untouched.
        /// </summary>
        private RegionSearcher GetSearcher(ITextDocument textDoc)
        {
            string language = KnownLanguageNames.GetLanguageFromFileNameOrExtension(textDoc.FilePath);
            if(string.IsNullOrEmpty(language))
                return null;
            RegionSearcher result;
            if(searcherToLanguagMap.TryGetValue(language, out result))
                return result;
            return null;
        }

        private void DecorateTextDocument(ITextDocument textDoc, IReadOnlyList<TextSpan> spans)
        {
            var searcher = GetSearcher(textDoc);
            if (searcher == null)
                return;
            // The spans actually searched and cleared come from the document's open views.
            var visibleSpans = GetVisibleSpans(textDoc);
            IReadOnlyList<RegionInfo> infos = null;
            try
            {
                // A throwing searcher is logged and leaves infos null. Stale adornments in the
                // visible spans are still removed below, and nothing new is added.
                infos = searcher?.GetInfos(textDoc, visibleSpans);
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }

            IDocumentAdornmentHost textDocumentAdornmentHost = textDoc.GetAdornmentHost();
            // Without a host nothing can be drawn, so the method returns before any existing
            // adornment is removed.
            if (textDocumentAdornmentHost == null)
                return;
            lock (adornmentSyncObject)
            {
                // Removal is limited to the visible spans, so adornments outside them stay as they
                // are.
                textDoc.RemoveFeatureAdornmentsFromSpans(FeatureName, visibleSpans);
                if(infos != null && infos.Count > 0)
                {
                    foreach (RegionInfo region in infos)
                    {
                        // Each region has its own try, so one failing region does not stop the
                        // others from being drawn.
                        try
                        {
                            TextSpan span = region.FullSpan;
                            // New drawing places two adornments at single points: one at the
                            // region start and one at its end.
                            if (drawingOptions.UseNewDrawing)
                            {
                                var startAdornment = new RegionAdornmentModel(region, drawingOptions, RegionAdornmentModelRoles.Start);
                                textDocumentAdornmentHost.AddOutliningAdornment(startAdornment, span.Start, span.Start, TextSpanTrackingMode.EdgeInclusive);

                                var endAdornment = new RegionAdornmentModel(region, drawingOptions, RegionAdornmentModelRoles.End);
                                textDocumentAdornmentHost.AddOutliningAdornment(endAdornment, span.End, span.End, TextSpanTrackingMode.EdgeInclusive);
                            }
                            else
                            {
                                // Classic drawing uses an adornment over the full span plus a
                                // collapsed-state adornment. For a region spanning 10..50, these
                                // cover 10..50 and 9..50.
                                var normalAdornment = new RegionAdornmentModel(region, drawingOptions);
                                textDocumentAdornmentHost.AddOutliningAdornment(normalAdornment, span.Start, span.End, TextSpanTrackingMode.EdgeInclusive);

                                var collapsedAdornment = new CollapsedRegionAdornmentModel(region, drawingOptions);
                                // Anchored one character before the region start, or at position
                                // 0 for a region at the very beginning of the file.
                                textDocumentAdornmentHost.AddOutliningAdornment(collapsedAdornment, Math.Max(0, span.Start - 1), span.End, TextSpanTrackingMode.EdgeInclusive);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.SendException(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closed views are skipped, so a document whose views are all closed yields an empty list.
        /// </summary>
        private IReadOnlyList<TextSpan> GetVisibleSpans(ITextDocument doc)
        {
            var spans = new List<TextSpan>();
            var views = doc.GetAllViews();
            foreach (var view in views)
            {
                if (view.IsClosed)
                    continue;

                spans.Add(view.GetVisibleSpan());
            }
            return spans;
        }

        /// <summary>
        /// Handlers are attached before existing documents are redrawn, so documents decorated
        /// later through the event are also covered.
        /// </summary>
        private void Enable()
        {
            textViewAdornmentServices.DecorateTextDocumentAsync += TextViewAdornmentServices_DecorateTextDocumentAsync;
            UIThemeHolder.Instance.ThemeChanged += Instance_ThemeChanged;
            FontAndColorServices.EditorFontChanged += FontAndColorServices_EditorFontChanged;
            UpdateOpenedDocuments();
        }

        private void Instance_ThemeChanged(object sender, EventArgs e)
        {
            try
            {
                // Waits 2000 ms on a thread-pool task, then rereads options, rebuilds
                // drawingOptions with the current editor colors and redraws all open documents.
                // Errors inside the task are logged there, because the outer catch only covers
                // scheduling it.
                Task.Run(() =>
                {
                    try
                    {
                        Thread.Sleep(2000);
                        var options = OptionsService.GetOptions<RegionPaintingOptions>("Neutral");
                        UpdateDrawingOptions(options);
                        UpdateOpenedDocuments();
                    }
                    catch (Exception ex)
                    {
                        Log.SendException(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        private void TextViewAdornmentServices_DecorateTextDocumentAsync(object sender, DecorateTextDocumentAsyncEventArgs args)
        {
            try
            {
                DecorateTextDocument(args.Document, args.Spans);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Handlers are detached first, so no new decoration pass starts while the adornments are
        /// being removed under the lock.
        /// </summary>
        private void Disable()
        {
            textViewAdornmentServices.DecorateTextDocumentAsync -= TextViewAdornmentServices_DecorateTextDocumentAsync;
            UIThemeHolder.Instance.ThemeChanged -= Instance_ThemeChanged;
            FontAndColorServices.EditorFontChanged -= FontAndColorServices_EditorFontChanged;
            IEnumerable<ITextDocument> docs = DocumentServices.GetAllOpenedDocuments();
            lock (adornmentSyncObject)
            {
                foreach (ITextDocument doc in docs)
                {
                    doc.RemoveFeatureAdornments(FeatureName);
                }
            }
        }

        /// <summary>
        /// Current state; SetEnabled compares against it so Enable and Disable never run twice in a
        /// row.
        /// </summary>
        private bool _Enabled = false;
        private void SetEnabled(bool value)
        {
            if (value == _Enabled)
                return;
            _Enabled = value;
            if (_Enabled)
                Enable();
            else
                Disable();
        }

        private RegionDrawingOptions drawingOptions;
        [Import]
        internal IFontAndColorServices FontAndColorServices;

        /// <summary>
        /// Only drawingOptions is rebuilt here; existing adornments keep their look until a later
        /// decoration pass redraws them.
        /// </summary>
        private void FontAndColorServices_EditorFontChanged(object sender, EventArgs e)
        {
            try
            {
                var options = OptionsService?.GetOptions<RegionPaintingOptions>("Neutral");
                if (options == null)
                    return;
                UpdateDrawingOptions(options);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
        /******************
            IStartable
         ******************/
        public void Start()
        {
            // ToDictionary throws if two imported searchers report the same Language.
            searcherToLanguagMap = regionSearchers.ToDictionary(k => k.Language);
            var options = OptionsService?.GetOptions<RegionPaintingOptions>("Neutral");
            // With no stored options, no handler is attached and the feature stays off.
            if (options == null)
                return;
            OptionsService.OptionsChanged += OptionsService_OptionsChanged;
            UpdateDrawingOptions(options);
            SetEnabled(options.Enabled);
        }

        public void Stop()
        {
            // Detaches the options handler, saves the current options back to the "Neutral" store,
            // then disables, which removes all adornments.
            OptionsService.OptionsChanged -= OptionsService_OptionsChanged;
            var options = OptionsService?.GetOptions<RegionPaintingOptions>("Neutral");
            if (options != null)
                OptionsService.SaveOptions(options, "Neutral");
            SetEnabled(false);
        }

        public int Order { get { return 850; } }
    }
}
