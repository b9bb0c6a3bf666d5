/*
 * Connects the show-color feature to the editor. Start reads the options and, when the feature is
 * enabled or no options are available, subscribes to decoration events and decorates every open
 * document. Decorating a document clears this feature's adornments in each view's visible span,
 * runs the searcher for the file's language over that span, and adds one background adornment for
 * each distinct reference span. Option changes flip Enabled, which runs Enable or Disable only
 * when the value really changes; Disable removes the adornments and saves the options. The
 * constructor stores the instance in a static field, so the static helpers work only after the
 * service has been created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualizePlugins.ShowColor.Adornments;
using DevExpress.CodeRush.VisualizePlugins.ShowColor.Options;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor {
    [Export(typeof(IStartable))]
    sealed class ColorServices : IStartable {
        [ImportMany]
        List<ColorProvider> ColorProviders { get; set; }
        /// <summary>
        /// Every adornment added here is tagged with this name, so that it can be removed by
        /// feature.
        /// </summary>
        public const string FeatureName = "Show Color";
        public ColorServices() {
            Instance = this;
        }
        [Import]
        ITextDocumentServices DocumentServices;

        [Import]
        ITextViewAdornmentServices textViewAdornmentServices;
        [Import]
        IOptionsStorageService OptionsService;
        internal static ColorServices Instance;

        /// <summary>
        /// Options are stored under the "Neutral" key, the same key the Options getter reads.
        /// </summary>
        internal static void SaveOptions() {
            if(Options != null) {
                Instance.OptionsService.SaveOptions(Options, "Neutral");
            }
        }
        /// <summary>
        /// Gives one visible span per view of the document, and an empty array for a null document.
        /// </summary>
        TextSpan[] GetVisiableSpans(ITextDocument doc) {
            if(doc == null) {
                return new TextSpan[0];
            }
            return doc.GetAllViews()
                .ToList().ConvertAll(v => v.GetVisibleSpan())
                .ToArray();
        }
        void DecorateDocument(ITextDocument document) {
            try {
                ITextDocument textDocument = document;
                // A document with no open view has nothing visible, so it is skipped.
                if(textDocument.GetAllViews().ToArray().Length == 0) {
                    return;
                }
                string filePath = textDocument.FilePath;
                string languageName = KnownLanguageNames.GetLanguageFromFileNameOrExtension(filePath);
                ColorSearcher colorSeracher = ColorSearcher.GetColorSearcher(languageName);
                if(colorSeracher == null) {
                    return;
                }
                IDocumentAdornmentHost host = textDocument.GetAdornmentHost();
                if(host == null) {
                    return;
                }
                // Locking keeps the removal and the re-adding of adornments for one pass from
                // interleaving with another pass of this service.
                lock(this) {
                    TextSpan[] visibleSpans = GetVisiableSpans(document);
                    // Old adornments in the visible spans are cleared first, so redecorating never
                    // stacks a second adornment on the same text.
                    textDocument.RemoveFeatureAdornmentsFromSpans(FeatureName, visibleSpans);
                    // The set spans every view of the document: when two views show the same text,
                    // a color found in both gets only one adornment.
                    HashSet<TextSpan> set = new HashSet<TextSpan>();
                    for(int i = 0; i < visibleSpans.Length; i++) {
                        TextSpan span = visibleSpans[i];
                        IReadOnlyList<ColorInfo> colorInfos = colorSeracher.GetAllColors(textDocument, span);
                        int count = colorInfos.Count;
                        for(int y = 0; y < count; y++) {
                            ColorInfo colorInfo = colorInfos[y];
                            TextSpan refernceSpan = colorInfo.ContainingTypeReferenceSpan;
                            if(!set.Add(refernceSpan)) {
                                continue;
                            }
                            var ab = new ColorAdornmentModel(colorInfo);
                            host.AddBackgroundAdornment(ab, refernceSpan.Start, refernceSpan.End, TextSpanTrackingMode.EdgeExclusive);
                        }
                    }
                }
            } catch(Exception e) {
                // Errors are logged and not rethrown, so a failing provider can't break the
                // editor's decoration call.
                Log.SendException(e);
            }
        }
        /// <summary>
        /// The language comes from the active document's file, and the provider is found by that
        /// language plus the provider name stored in colorInfo; with no match nothing changes.
        /// </summary>
        public void ChangeColor(ColorInfo colorInfo, ColorDialogResult newColor) {
            ArgbColor orignalColor = colorInfo.Color;
            string fileName = DocumentServices.ActiveTextDocument.FilePath;
            string language = KnownLanguageNames.GetLanguageFromFileNameOrExtension(fileName);
            ColorProvider provider =  GetProvider(language, colorInfo.ProviderName);
            provider?.ChangeColor(DocumentServices.ActiveTextDocument, colorInfo, newColor);
        }
        /// <summary>
        /// When options exist, the change handler is subscribed before the enabled check, so the
        /// feature can be switched on later even if it starts disabled.
        /// </summary>
        public void Start() {
            if(Options != null) {
                OptionsService.OptionsChanged += OptionsService_OptionsChanged;
                enabled = Options.Enabled;
                if(!enabled) {return;}
            }
            Enable();
        }

        private void OptionsService_OptionsChanged(object sender, OptionsChangedEventArgs args) {
            try {
                if(args.Contains<ShowColorOptions>()) {
                    // Setting Enabled from the first changed ShowColorOptions container triggers
                    // Enable or Disable only when the value differs.
                    ShowColorOptions options = args.ChangedContainers.First(o => o is ShowColorOptions ) as ShowColorOptions;
                    Enabled = options.Enabled;
                }
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }

        public void Stop() {
            OptionsService.OptionsChanged -= OptionsService_OptionsChanged;
            Disable();
        }
        /// <summary>
        /// Linear search over the imported providers; null when none matches both language and
        /// name.
        /// </summary>
        ColorProvider GetProvider(string language, string providerName) {
            foreach(ColorProvider provider in ColorProviders) {
                if(language == provider.Language && providerName == provider.Name) {
                    return provider;
                }
            }
            return null;
        }
    /// <summary>
    /// Null until an instance exists and its options service has been imported.
    /// </summary>
    internal static  Options.ShowColorOptions Options {
        get {
            if(Instance == null || Instance.OptionsService == null) {
                return null;
            }
            return Instance.OptionsService.GetOptions<Options.ShowColorOptions>("Neutral");
        }
    }
    /// <summary>
    /// Lazy iterator: nothing runs until enumeration, and the whole active document is searched
    /// because no span is passed.
    /// </summary>
    public static IEnumerable<ArgbColor> GetActiveDocumentColors() {
            ITextDocument doc = Instance?.DocumentServices?.ActiveTextDocument;
            if(doc == null) { yield break; }
            ColorSearcher colorSeracher = ColorSearcher.GetColorSearcher(KnownLanguageNames.GetLanguageFromFileNameOrExtension(doc.FilePath));
            if(colorSeracher == null) { yield break; }
            IReadOnlyList<ColorInfo> colorInfos = colorSeracher.GetAllColors(doc);
            foreach(ColorInfo colorInfo in colorInfos) {
                yield return colorInfo.Color;
            }
    }
    /// <summary>
    /// Subscribes first, then decorates the documents that are already open, since they raise no
    /// new event.
    /// </summary>
    void Enable() {
            textViewAdornmentServices.DecorateTextDocumentAsync += TextViewAdornmentServices_DecorateTextDocumentAsync;
            foreach(ITextDocument doc in DocumentServices.GetAllOpenedDocuments()) {
                DecorateDocument(doc);
            }            
        }

        void TextViewAdornmentServices_DecorateTextDocumentAsync(object sender, DecorateTextDocumentAsyncEventArgs args) {
            try {
                ITextDocument doc = args.Document;
                DecorateDocument(doc);
            } catch(Exception e) {
                Log.SendException(e);
            }
        }

        void Disable() {
            textViewAdornmentServices.DecorateTextDocumentAsync -= TextViewAdornmentServices_DecorateTextDocumentAsync;
            foreach(ITextDocument doc in DocumentServices.GetAllOpenedDocuments()) {
                doc.RemoveFeatureAdornments(FeatureName);
            }
            SaveOptions();
        }
        bool enabled;
        /// <summary>
        /// Returns a copy of the language's provider list, or null when no provider is registered
        /// for it.
        /// </summary>
        internal ColorProvider[] GetProviders(string language) {
            Dictionary<string, List<ColorProvider>> lookup = ProvidersByLanguage;
            if(lookup == null) {
                return null;
            }
            List<ColorProvider> providers;
            if(!lookup.TryGetValue(language, out providers)) {
                return null;
            }
            return providers.ToArray();
        }
        /// <summary>
        /// Groups the imported providers by Language once, on first access; later reads reuse that
        /// grouping.
        /// </summary>
        internal Dictionary<string, List<ColorProvider>> ProvidersByLanguage {
            get {
                if(_ProvidersByLanguage == null) {
                    _ProvidersByLanguage = new Dictionary<string, List<ColorProvider>>();
                    foreach(ColorProvider colorProvider in ColorProviders) {
                        string key = colorProvider.Language;
                        List<ColorProvider> list;
                        if(!_ProvidersByLanguage.TryGetValue(key, out list)) {
                            list = new List<ColorProvider>();
                            _ProvidersByLanguage[key] = list;
                        }
                        list.Add(colorProvider);
                    }
                }
                return _ProvidersByLanguage;
            }
        }
        Dictionary<string, List<ColorProvider>> _ProvidersByLanguage;
        public bool Enabled {
            get { return enabled; }
            // Returning when the value is unchanged stops a second Enable from subscribing the
            // handler twice.
            set {
                if (value == enabled) {
                    return;
                }
                enabled = value;
                if(enabled) {
                    Enable();
                }
                else {
                    Disable();
                }
            }
        }

        public int Order { get { return 260; } }
    }
}
