/*
 * Draws structural-highlighting adornments in open text documents, using a searcher chosen by the
 * document's language. Start maps the imported searchers by their Language, loads the "Neutral"
 * options, fills the drawing cache and turns the feature on. Options changes and light/dark theme
 * flips refresh the cache and redraw every open document. While enabled, both the editor's
 * decorate event and UpdateOpenedDocuments go through DecorateTextDocument. It asks the searcher
 * for infos over the visible spans, turns each into a ConnectionInfo and adds a background
 * adornment. Adornment removal and addition share one lock with Disable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Media;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Adornments;
using DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Options;
using DevExpress.CodeRush.Wpf;
using Microsoft.CodeAnalysis.Text;


namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting {
  [Export(typeof(IStartable))]
  sealed class StructuralHighlightingService : IStartable {
    public const string FeatureName = "Structural Highlighting";
    /// <summary>
    /// Guards the enabled check plus the removal and addition in DecorateTextDocument, and the
    /// removal in Disable, so a redraw already past the searcher adds nothing once the feature is
    /// off.
    /// </summary>
    readonly object adornmentSyncObject = new object();

    [Import]
    ITextDocumentServices DocumentServices;
    [Import]
    IOptionsStorageService OptionsService;
    [ImportMany]
    List<IStructuralHighlightingSearcher> _StructuralHighlightingSearchers;
    /// <summary>
    /// Keyed by each searcher's Language; ToDictionary throws in Start if two imported searchers
    /// report the same language.
    /// </summary>
    Dictionary<string, IStructuralHighlightingSearcher> _SearchersByLanguage;
    Color _DefaultColor = Colors.DarkBlue;
    byte _DefaultOpacity = 75;
    byte _DefaultThickness = 1;
    /// <summary>
    /// Maps a node name from StructuralHighlightingInfo.Name to its drawing settings, with opacity
    /// already folded into the color's alpha; UpdateDrawingOptionsCache replaces it as a whole.
    /// </summary>
    Dictionary<string, CachedDrawingOptions> _GeneralNodesCachedOptions;
    bool _Enabled;
    [Import]
    ITextViewAdornmentServices textViewAdornmentServices;
    bool isDarkTheme;
    DrawingMode _DrawingMode;
    bool _SuppressSingleLineHorisiontalConnection = false;

    #region SearchersRegistration

    public void Start() {
      // Must be built before any decoration, since GetSearcher reads this map.
      _SearchersByLanguage = _StructuralHighlightingSearchers.ToDictionary(k => k.Language);

      var options = OptionsService?.GetOptions<StructuralHighlightingOptions>("Neutral");
      // Without options the service returns before subscribing to changes, and _Enabled keeps its
      // default of false.
      if (options == null) {
        return;
      }
      options.NodeOptionsMergeWithDefault();
      OptionsService.OptionsChanged += OptionsService_OptionsChanged;
      // The cache is filled before SetEnabled because enabling redraws open documents, and
      // GetConnectionInfo reads the cache.
      UpdateDrawingOptionsCache(options);
      SetEnabled(options.Enabled);
    }
    void OptionsService_OptionsChanged(object sender, OptionsChangedEventArgs args) {
      var options = args.Get<StructuralHighlightingOptions>();
      if(options == null) {
        return;
      }
      var enabled = options.Enabled;
      // When the feature is switched on here, the redraw below finds _Enabled still false and adds
      // nothing; SetEnabled then calls Enable, which redraws again.
      if(enabled) {
        UpdateDrawingOptionsCache(options);
        UpdateOpenedDocuments();
      }

      SetEnabled(enabled);
    }
    void UpdateOpenedDocuments() {
      var documents = DocumentServices.GetAllOpenedDocuments();
      foreach(var doc in documents) {
        var views = doc.GetAllViews();
        var activeSpans = new List<TextSpan>();
        foreach(var view in views) {
          var span = view.GetVisibleSpan();
          activeSpans.Add(span);
        }

        // All of the feature's adornments are cleared first so regions outside the views drop
        // their old drawings; DecorateTextDocument then redraws only what is visible.
        doc.RemoveFeatureAdornments(FeatureName);
        // Documents without an adornment host are only cleared.
        if(doc.GetAdornmentHost() != null) {
          DecorateTextDocument(doc.GetAdornmentHost(), activeSpans);
        }
      }
    }
    /// <summary>
    /// Saves the current "Neutral" options and turns the feature off, which removes all adornments.
    /// </summary>
    public void Stop() {
      OptionsService.OptionsChanged -= OptionsService_OptionsChanged;
      var options = OptionsService?.GetOptions<StructuralHighlightingOptions>("Neutral");
      if(options != null) {
        OptionsService.SaveOptions(options, "Neutral");
      }

      SetEnabled(false);
    }
    #endregion


    /// <summary>
    /// An unknown or unmapped language yields null; DecorateTextDocument then gets no infos and
    /// only clears the visible adornments.
    /// </summary>
    IStructuralHighlightingSearcher GetSearcher(ITextDocument textDoc) {
      string language = KnownLanguageNames.GetLanguageFromFileNameOrExtension(textDoc.FilePath);
      IStructuralHighlightingSearcher searcher = null;
      if(!string.IsNullOrEmpty(language)) {
        _SearchersByLanguage.TryGetValue(language, out searcher);
      }

      return searcher;
    }
    /// <summary>
    /// Returns null for suppressed node names so the caller skips them. A cached name uses its
    /// cached settings. Unnamed or uncached nodes get the default color with the default opacity as
    /// alpha: DarkBlue (0,0,139) with opacity 75 becomes ARGB (75,0,0,139).
    /// </summary>
    ConnectionInfo GetConnectionInfo(StructuralHighlightingInfo info, ITextBuffer buffer) {
      string nodeName = info.Name;
      CachedDrawingOptions cachedOptions = null;
      Color color;
      color = default(Color);
      int thickness = 0;
      if(!string.IsNullOrEmpty(nodeName) && _GeneralNodesCachedOptions.TryGetValue(nodeName, out cachedOptions)) {
        if(cachedOptions.Suppress) {
          return null;
        }
        color = cachedOptions.Color;
        thickness = cachedOptions.Thickness;
      }
      else {
        color = _DefaultColor;
          color = Color.FromArgb(_DefaultOpacity, color.R, color.G, color.B);
        thickness = _DefaultThickness;
      }
      var style = info.Style;
      // Only Middle style needs the left/right flags; other styles pass false for both.
      if(style != ConnectionStyle.Middle) {
        return new ConnectionInfo(_DrawingMode, color, style, thickness, false, false, info.IsMultiLine, _SuppressSingleLineHorisiontalConnection);
      }
      bool left = false;
      bool right = false;
      buffer.GetLineAndCharacterFromPosition(info.Span.Start, out int startLine, out int startCharacter);
      buffer.GetLineAndCharacterFromPosition(info.Span.End, out int endLine, out int endCharacter);
      // Compares the columns of the span's start and end. If the end column is 4 and the start
      // column is 8, it reads the start line from column 4 up to the span start, and any
      // non-whitespace sets left. If the end column is greater, it reads the end line from the
      // start column up to the span end to set right. Equal columns leave both false.
      if(endCharacter < startCharacter) {
        var txt = buffer.GetText(TextSpan.FromBounds(buffer.GetPositionFromLineAndCharacter(startLine, endCharacter), info.Span.Start));
        left = !string.IsNullOrWhiteSpace(txt);
      }
      else if(endCharacter > startCharacter) {
        var txt = buffer.GetText(TextSpan.FromBounds(buffer.GetPositionFromLineAndCharacter(endLine, startCharacter), info.Span.End));
        right = !string.IsNullOrWhiteSpace(txt);
      }
      return new ConnectionInfo(_DrawingMode, color, style, thickness, left, right, info.IsMultiLine, _SuppressSingleLineHorisiontalConnection);
    }
    void DecorateTextDocument(IDocumentAdornmentHost host, IReadOnlyList<TextSpan> spans) {
      ITextDocument doc = host.Document;
      var searcher = GetSearcher(doc);
      // The visible spans of open views, not the spans argument, drive both the search and the
      // removal.
      var visibleSpans = GetVisibleSpans(doc);
      IReadOnlyList<StructuralHighlightingInfo> nodesToReport = null;
      try {
        nodesToReport = searcher?.GetInfos(doc, visibleSpans);
      }
      catch(Exception ex) {
        Log.SendException(ex);
      }

      lock (adornmentSyncObject) {
        // Rechecked under the lock because decoration can arrive asynchronously after Disable has
        // run.
        if(!_Enabled) {
          return;
        }
        // Only adornments inside the visible spans are removed; other regions keep theirs until a
        // later redraw.
        doc.RemoveFeatureAdornmentsFromSpans(FeatureName, visibleSpans);
        var textBuffer = doc?.TextBuffer;

        if(nodesToReport != null && nodesToReport.Count > 0) {
          foreach(var si in nodesToReport) {
            // The try is per node, so one failing node is logged without stopping the rest.
            try {
              var info = GetConnectionInfo(si, textBuffer);
              if(info == null) {
                continue;
              }
              var span = si.Span;
              doc.AddBackgroundAdornment(new StructuralHighlightingAdornmentModel(info), span.Start, span.End);
            }
            catch(Exception ex) {
              Log.SendException(ex);
            }
          }
        }
      }
    }
    IReadOnlyList<TextSpan> GetVisibleSpans(ITextDocument doc) {
      var spans = new List<TextSpan>();
      foreach(var view in doc.GetAllViews()) {
        if(!view.IsClosed) {
          spans.Add(view.GetVisibleSpan());
        }
      }

      return spans;
    }
    sealed class CachedDrawingOptions {
      public CachedDrawingOptions(bool suppress, Color color, byte thickness) {
        Suppress = suppress;
        Color = color;
        Thickness = thickness;
      }

      public bool Suppress {
        get;
      }
      public Color Color {
        get;
      }
      public byte Thickness {
        get;
      }
    }
    /// <summary>
    /// Fills a new dictionary and swaps the reference at the end, so readers see either the old
    /// cache or the new one. The defaults are set first because the per-node fallbacks below read
    /// them. Entries with empty names are skipped, and a repeated name overwrites the earlier
    /// entry.
    /// </summary>
    void UpdateDrawingOptionsCache(StructuralHighlightingOptions options) {
      Dictionary<string, CachedDrawingOptions> cachedOptions = new Dictionary<string, CachedDrawingOptions>();
      _DrawingMode = options.DrawingMode;
      _DefaultColor = options.DefaultColor;
      _SuppressSingleLineHorisiontalConnection = options.SuppressSingleLineHorizontalConnection;
      _DefaultOpacity = options.DefaultOpacity;
      _DefaultThickness = options.DefaultThickness;
      var gNodes = options.GeneralNodes;
      if(gNodes != null) {
        foreach(var o in gNodes) {
          string nodeName = o.NodeName;
          if(string.IsNullOrEmpty(nodeName)) {
            continue;
          }
          bool suppress = o.SuppressDrawing;
          byte opacity = o.UseCustomOpacity ? o.CustomOpacity : _DefaultOpacity;
          var color = o.UseCustomColor ? o.CustomColor : _DefaultColor;
          // The node's opacity replaces the color's alpha: a custom opacity of 128 on red
          // (255,0,0) gives ARGB (128,255,0,0).
          color = Color.FromArgb(opacity, color.R, color.G, color.B);
          var thickness = o.UseCustomThickness ? o.CustomThickness : _DefaultThickness;
          CachedDrawingOptions cachedOption = new CachedDrawingOptions(suppress, color, thickness);
          cachedOptions[nodeName] = cachedOption;
        }
      }
      _GeneralNodesCachedOptions = cachedOptions;
    }

    public int Order => 262;

    /// <summary>
    /// Subscribes to editor decoration and theme changes, then redraws every open document at once.
    /// </summary>
    void Enable() {
      textViewAdornmentServices.DecorateTextDocumentAsync += TextViewAdornmentServices_DecorateTextDocumentAsync;
      UIThemeHolder.Instance.ThemeChanged += Instance_ThemeChanged;
      UpdateOpenedDocuments();
    }
    void Instance_ThemeChanged(object sender, EventArgs e) {
      // Only a real light/dark flip reloads options and redraws. isDarkTheme starts false, so the
      // first event redraws only if the theme is dark.
      var prev = isDarkTheme;
      isDarkTheme = UIThemeHolder.Instance.IsDarkTheme;
      if(prev == isDarkTheme) {
        return;
      }
      var options = OptionsService.GetOptions<StructuralHighlightingOptions>("Neutral");
      UpdateDrawingOptionsCache(options);
      UpdateOpenedDocuments();
    }
    void TextViewAdornmentServices_DecorateTextDocumentAsync(object sender, DecorateTextDocumentAsyncEventArgs args) {
      try {
        DecorateTextDocument(args.AdornmentHost, args.Spans);
      }
      catch(Exception ex) {
        Log.SendException(ex);
      }
    }
    /// <summary>
    /// Unsubscribes the handlers, then removes every open document's adornments under the lock.
    /// </summary>
    void Disable() {
      textViewAdornmentServices.DecorateTextDocumentAsync -= TextViewAdornmentServices_DecorateTextDocumentAsync;
      UIThemeHolder.Instance.ThemeChanged -= Instance_ThemeChanged;
      var docs = DocumentServices.GetAllOpenedDocuments();
      lock (adornmentSyncObject) {
        foreach(var d in docs) {
          d.RemoveFeatureAdornments(FeatureName);
        }
      }
    }

    /// <summary>
    /// Does nothing when the state is unchanged, so the handlers are never subscribed twice.
    /// </summary>
    void SetEnabled(bool value) {
      if(value == _Enabled) {
        return;
      }

      _Enabled = value;
      if(_Enabled) {
        Enable();
        return;
      }

      Disable();
    }

  }
}
