/*
 * Builds one completion presenter style for a Visual Studio completion session by merging the
 * style exports whose content types match the session's buffers. The constructor stores the
 * unordered exports and then calls MergeStyles. MergeStyles asks GetMatchingPresenterStyles for
 * the matching styles, in the order OrderedPresenterStyles produces. GetMatchingPresenterStyles
 * reads each export's Metadata, Value and ContentTypes through reflection. It keeps a style when
 * any buffer holding the trigger point is of one of the style's content types. Each public
 * property then takes the first non-null value along that order, so earlier styles win and later
 * ones only fill gaps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Utilities;
using Microsoft.VisualStudio.Utilities;
using ICompletionSession = Microsoft.VisualStudio.Language.Intellisense.ICompletionSession;

namespace DevExpress.CodeRush.VisualStudio.CodeCompletion
{
  internal class CRCompletionPresenterStyle : ICompletionPresenterStyle
  {
    /// <summary>
    /// Cache of the exports after ordering; it stays null until OrderedPresenterStyles is first
    /// read, which happens during construction through MergeStyles.
    /// </summary>
    List<Lazy<CompletionPresenterStyle, IOrderableContentTypeMetadata>> orderedPresenterStyles;

    /// <summary>
    /// The export list exactly as passed in; only OrderedPresenterStyles reads it, casting it to
    /// the typed lazy list before ordering.
    /// </summary>
    private IList unOrderedPresenterStyles { get; set; }

    /// <summary>
    /// Both arguments are required, and all merging happens here, so the style values are settled
    /// once construction ends.
    /// </summary>
    public CRCompletionPresenterStyle(ICompletionSession session, IList unOrderedPresenterStyles)
    {
      if (session == null)
        throw new ArgumentNullException("session");
      if (unOrderedPresenterStyles == null)
        throw new ArgumentNullException("unOrderedPresenterStyles");

      this.unOrderedPresenterStyles = unOrderedPresenterStyles;
      MergeStyles(session);
    }

    /// <summary>
    /// Asks the view's buffer graph for every buffer in which the session has a trigger point, so a
    /// style can match the content type of any of them, not only the top buffer.
    /// </summary>
    private Collection<ITextBuffer> GetBuffersForTriggerPoint(IIntellisenseSession session)
    {
      return session.TextView.BufferGraph.GetTextBuffers(delegate(ITextBuffer buffer)
      {
        return session.GetTriggerPoint(buffer) != null;
      });
    }

    IEnumerable<CompletionPresenterStyle> GetMatchingPresenterStyles<TSession>(TSession session, IList orderedPresenterStyles)
        where TSession : IIntellisenseSession
    {
      List<CompletionPresenterStyle> styles = new List<CompletionPresenterStyle>();

      // With no view, or no trigger point in the view's own snapshot, nothing can match; an empty
      // list comes back, so MergeStyles leaves every property unset.
      if (session.TextView == null)
        return styles;
      if (session.GetTriggerPoint(session.TextView.TextSnapshot) == null)
        return styles;

      List<ITextBuffer> textBuffers = GetBuffersForTriggerPoint(session).ToList();

      foreach (object orderedPresenterStyle in orderedPresenterStyles)
      {
        // Entries are read by property name rather than through the typed Lazy, so any entry
        // exposing Metadata, Value and a ContentTypes string sequence works; an entry without
        // Metadata is skipped.
        object metadata = orderedPresenterStyle.GetType()?.GetProperty("Metadata")?.GetValue(orderedPresenterStyle);

        if (metadata == null)
          continue;

        // Value is read before the content types are checked, so for a Lazy entry the style is
        // created even when it then fails to match.
        CompletionPresenterStyle value = orderedPresenterStyle.GetType().GetProperty("Value").GetValue(orderedPresenterStyle) as CompletionPresenterStyle;

        IEnumerable<string> contentTypes = metadata.GetType().GetProperty("ContentTypes")?.GetValue(metadata) as IEnumerable<string>;
        if (contentTypes == null)
          continue;
               
        // The flag breaks out of both loops, so a style is added at most once even when several
        // buffers or content types match it. The flag is set even when Value is null, which still
        // ends the search for that entry.
        bool creatingStyle = false;
        foreach (ITextBuffer buffer in textBuffers)
        {
          foreach (string contentType in contentTypes)
          {
            if (buffer.ContentType.IsOfType(contentType))
            {
              if (!object.Equals(value, null))
                styles.Add(value);

              creatingStyle = true;
              break;
            }
          }

          if (creatingStyle)
            break;
        }
      }

      return styles;
    }

    /// <summary>
    /// First-wins merge: a property is assigned only while it is still null. Example: the first
    /// matching style has a BorderBrush but no BackgroundBrush, and the second has both.
    /// BorderBrush then comes from the first style and BackgroundBrush from the second.
    /// </summary>
    private void MergeStyles(ICompletionSession session)
    {
      IEnumerable<CompletionPresenterStyle> matchingPresenterStyles = GetMatchingPresenterStyles(session, OrderedPresenterStyles);
      foreach (CompletionPresenterStyle presenterStyle in matchingPresenterStyles)
      {
        if ((TextRunProperties == null) && (presenterStyle.CompletionTextRunProperties != null))
          TextRunProperties = presenterStyle.CompletionTextRunProperties;
        if ((BorderBrush == null) && (presenterStyle.BorderBrush != null))
          BorderBrush = presenterStyle.BorderBrush;
        if ((BackgroundBrush == null) && (presenterStyle.BackgroundBrush != null))
          BackgroundBrush = presenterStyle.BackgroundBrush;
        if ((SelectionBorderBrush == null) && (presenterStyle.SelectionBorderBrush != null))
          SelectionBorderBrush = presenterStyle.SelectionBorderBrush;
        if ((SelectionBackgroundBrush == null) && (presenterStyle.SelectionBackgroundBrush != null))
          SelectionBackgroundBrush = presenterStyle.SelectionBackgroundBrush;
        if ((SelectionTextRunProperties == null) && (presenterStyle.SelectionTextRunProperties != null))
          SelectionTextRunProperties = presenterStyle.SelectionTextRunProperties;
        if ((TooltipBorderBrush == null) && (presenterStyle.TooltipBorderBrush != null))
          TooltipBorderBrush = presenterStyle.TooltipBorderBrush;
        if ((TooltipBackgroundBrush == null) && (presenterStyle.TooltipBackgroundBrush != null))
          TooltipBackgroundBrush = presenterStyle.TooltipBackgroundBrush;
        if ((TooltipTextRunProperties == null) && (presenterStyle.TooltipTextRunProperties != null))
          TooltipTextRunProperties = presenterStyle.TooltipTextRunProperties;
        if ((TabPanelBackgroundBrush == null) && (presenterStyle.TabPanelBackgroundBrush != null))
          TabPanelBackgroundBrush = presenterStyle.TabPanelBackgroundBrush;
        if ((TabItemHotBorderBrush == null) && (presenterStyle.TabItemHotBorderBrush != null))
          TabItemHotBorderBrush = presenterStyle.TabItemHotBorderBrush;
        if ((TabItemHotTextRunProperties == null) && (presenterStyle.TabItemHotTextRunProperties != null))
          TabItemHotTextRunProperties = presenterStyle.TabItemHotTextRunProperties;
        if ((TabItemHotBackgroundBrush == null) && (presenterStyle.TabItemHotBackgroundBrush != null))
          TabItemHotBackgroundBrush = presenterStyle.TabItemHotBackgroundBrush;
        // Uses HasValue instead of a null check, so an explicit false from an earlier style is
        // kept and a later true cannot replace it.
        if (!AreGradientsAllowed.HasValue)
        {
          if (presenterStyle.AreGradientsAllowed.HasValue)
            AreGradientsAllowed = presenterStyle.AreGradientsAllowed;
        }
      }

    }

    List<Lazy<CompletionPresenterStyle, IOrderableContentTypeMetadata>> OrderedPresenterStyles
    {
      get
      {
        // Ordered once and cached; Orderer.Order sorts the exports by their orderable metadata,
        // and that order decides which style wins each property in MergeStyles.
        if (orderedPresenterStyles == null)
          orderedPresenterStyles = Orderer.Order(unOrderedPresenterStyles as IList<Lazy<CompletionPresenterStyle, IOrderableContentTypeMetadata>>)?.ToList();
        return orderedPresenterStyles;
      }
    }

    #region Properties

    /// <summary>
    /// Written only by MergeStyles through the private setters; any property that no matching style
    /// supplies stays null.
    /// </summary>
    public TextRunProperties TextRunProperties { get; private set; }
    public TextRunProperties SelectionTextRunProperties { get; private set; }
    public TextRunProperties TooltipTextRunProperties { get; private set; }
    public TextRunProperties TabItemHotTextRunProperties { get; private set; }
    public Brush BorderBrush { get; private set; }
    public Brush BackgroundBrush { get; private set; }
    public Brush SelectionBorderBrush { get; private set; }
    public Brush SelectionBackgroundBrush { get; private set; }
    public Brush TooltipBorderBrush { get; private set; }
    public Brush TooltipBackgroundBrush { get; private set; }
    public Brush TabPanelBackgroundBrush { get; private set; }
    public Brush TabItemHotBorderBrush { get; private set; }
    public Brush TabItemHotBackgroundBrush { get; private set; }
    public bool? AreGradientsAllowed { get; private set; }

    #endregion Properties

  }
}
