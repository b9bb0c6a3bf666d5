/*
 * Keeps the source ranges of CodeRush replacements in step with edits to the active document, and
 * filters replacements by their confirmation mode. Bind(info, options) registers the whole range
 * and each change range of every matching replacement in the active file with a RangeStorer, then
 * starts following that document's history. Unbind(info) stops tracking, maps each registered
 * range to its moved position and rebuilds the replacements of the tracked file with those
 * positions. The storer and the chosen option set are static state shared by the two calls, so
 * Bind must come before Unbind, and only one binding exists at a time.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
namespace CybeNia
{
  /// <summary >
  /// Contains help methods to work with replacements.
  /// </summary >
  public static class ReplacementsInfoEx
  {
    #region Inner Types

    /// <summary>
    /// Maps each registered range, as it was when registered, to its current position. Positions
    /// are updated lazily, only when the history is about to be cleared or when tracking stops.
    /// </summary>
    private class RangeStorer
    {
      #region Fields

      private TextDocument _Document;
      private string _FileName;

      /// <summary>
      /// Branch of the tracked document's history taken at the last sync point; transforming a
      /// range through it gives where that range has moved since then. It is null before
      /// StartTracking and after StopTracking.
      /// </summary>
      private DevExpress.CodeRush.StructuralParser.DocumentHistorySlice
        _History;
      /// <summary>
      /// Key is the range as first registered and value is its latest known position; GetRange
      /// looks up by the original range.
      /// </summary>
      private Dictionary<DevExpress.CodeRush.StructuralParser.SourceRange,
                          DevExpress.CodeRush.StructuralParser.SourceRange>
          _Ranges;

      #endregion Fields

      #region Constructor

      public RangeStorer( )
      {
        _Ranges = new Dictionary<DevExpress.CodeRush.StructuralParser.SourceRange,
                                 DevExpress.CodeRush.StructuralParser.SourceRange>();
      }

      #endregion Constructor

      #region Properties

      /// <summary >
      /// Gets the name of the file.
      /// </summary >
      public string FileName
      {
        get
        {
          return _FileName;
        }
      }

      #endregion Properties

      #region Methods

      private DevExpress.CodeRush.StructuralParser.SourceRange GetTransformedRange( DevExpress.CodeRush.StructuralParser.SourceRange range )
      {
        if ( _History == null || range.IsEmpty )
        {
          // If no positional changes were applied to the document, return same range 
          return range;
        }
        else
        {
          // The branch maps the range to its position after the edits recorded since the branch
          // was taken.
          return (DevExpress.CodeRush.StructuralParser.SourceRange)_History.TransformWithRecover( range );
        }
      }

      private void UndateRanges( )
      {
        Dictionary<DevExpress.CodeRush.StructuralParser.SourceRange,
                   DevExpress.CodeRush.StructuralParser.SourceRange> ranges =
          new Dictionary<DevExpress.CodeRush.StructuralParser.SourceRange,
                         DevExpress.CodeRush.StructuralParser.SourceRange>();
        foreach ( DevExpress.CodeRush.StructuralParser.SourceRange range in _Ranges.Keys )
        {
          ranges[ range ] = GetTransformedRange( _Ranges[ range ] );
        }
        _Ranges = ranges;
      }

      /// <summary>
      /// Before the history is cleared, the edits recorded so far are folded into the stored values
      /// while the branch can still map them.
      /// </summary>
      private void ehBeforeClearHistory( object sender, System.EventArgs e )
      {
        UndateRanges();
      }

      /// <summary>
      /// A fresh branch is taken so that later edits are measured from the already updated ranges.
      /// It reads the history of the tracked document, whichever document is active.
      /// </summary>
      private void ehAfterClearHistory( object sender, System.EventArgs e )
      {
        DocumentHistory history = _Document.History;
        _History = history.Branch();
      }

      /// <summary>
      /// Duplicate registrations are ignored, so a range shared by a replacement and one of its
      /// changes is stored once, with itself as its starting position.
      /// </summary>
      public void RegisterRange( DevExpress.CodeRush.StructuralParser.SourceRange range )
      {
        if ( _Ranges.ContainsKey( range ) )
        {
          return;
        }
        _Ranges.Add( range, range );
      }

      public void StartTracking( )
      {
        // The document active at this moment is the one followed; later switches of the active
        // document do not change it.
        _Document = CodeRush.Documents.ActiveTextDocument;
        _FileName = _Document.FullName;
        if ( _Document != null )
        {
          DocumentHistory history = _Document.History;
          // The branch marks the current state, so only edits made after this point move the
          // registered ranges.
          _History = history.Branch();
          history.BeforeClear += new System.EventHandler( ehBeforeClearHistory );
          history.AfterClear += new System.EventHandler( ehAfterClearHistory );
        }
      }

      public void StopTracking( )
      {
        // Applies the edits made since the last branch before it is dropped, so GetRange
        // afterwards returns final positions.
        UndateRanges();
        if ( _Document != null )
        {
          DocumentHistory history = _Document.History;
          // New delegates for the same instance methods compare equal to the ones added, so this
          // removes the earlier subscriptions.
          history.BeforeClear -= new System.EventHandler( ehBeforeClearHistory );
          history.AfterClear -= new System.EventHandler( ehAfterClearHistory );
        }
        _Document = null;
        _History = null;
      }

      public DevExpress.CodeRush.StructuralParser.SourceRange GetRange( DevExpress.CodeRush.StructuralParser.SourceRange range )
      {
        if ( range.IsEmpty )
        {
          return range;
        }
        DevExpress.CodeRush.StructuralParser.SourceRange currentRange;
        // A range that was never registered is returned as given, unmoved.
        if ( _Ranges.TryGetValue( range, out currentRange ) )
        {
          return currentRange;
        }
        return range;
      }

      #endregion Methods
    }

    #endregion Inner Types

    #region Fields

    /// <summary>
    /// Created on first use of Storer and set to null when Unbind finishes, so a Bind after an
    /// Unbind starts with no ranges.
    /// </summary>
    private static RangeStorer _Storer;
    /// <summary>
    /// The set passed to the last Bind that found an active file; Unbind filters with it so it
    /// reworks the same replacements Bind registered.
    /// </summary>
    private static ReplacementSet _Options;

    #endregion Fields

    #region Properties

    /// <summary >
    /// Gets the storer.
    /// </summary >
    /// <value >The storer.</value >
    private static RangeStorer Storer
    {
      get
      {
        if ( _Storer == null )
          _Storer = new RangeStorer();
        return _Storer;
      }
    }

    #endregion Properties

    #region Methods

    /// <summary >
    /// Binds the specified info.
    /// </summary >
    /// <param name="info">The info.</param >
    /// <param name="range">The range.</param >
    private static void Bind( ReplacementsInfo info, FileSourceRange range )
    {
      if ( info == null || range == null )
      {
        return;
      }
      // The whole replacement range is registered along with each of its change ranges, so Unbind
      // can rebuild both.
      Storer.RegisterRange( range.Range );
      FileChangeCollection changes = info.GetChanges( range );
      if ( changes != null )
      {
        foreach ( FileChange change in changes )
        {
          Storer.RegisterRange( change.Range );
        }
      }
    }

    /// <summary >
    /// Unbinds the specified info.
    /// </summary >
    /// <param name="info">The info.</param >
    /// <param name="range">The range.</param >
    private static void Unbind( ReplacementsInfo info, FileSourceRange range )
    {
      if ( info == null || range == null )
      {
        return;
      }
      // The file is kept; only the range is replaced by its tracked position.
      FileSourceRange temp = new FileSourceRange( range.File, Storer.GetRange( range.Range ) );
      FileChangeCollection changesList = new FileChangeCollection();
      FileChangeCollection changes = info.GetChanges( range );
      if ( changes != null )
      {
        foreach ( FileChange change in changes )
        {
          // Each change is copied with its moved range, while Text, Order and Data are carried
          // over unchanged.
          FileChange newChange = new FileChange( change.File, Storer.GetRange( change.Range ), change.Text );
          newChange.Order = change.Order;
          newChange.Data = change.Data;
          changesList.Add( newChange );
        }
      }
      // The replacement under its original range is removed, then added again under the moved
      // range with the rebuilt changes.
      info.RemoveReplacements( range );
      info.AddReplacements( temp, changesList );
    }

    /// <summary >
    /// Gets path of the active file.
    /// </summary >
    /// <returns></returns >
    private static string GetActiveFilePath( )
    {
      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      if ( document == null )
        return string.Empty;
      // A document whose file node is not a SourceFile gives an empty path, which Bind treats as
      // nothing to bind.
      SourceFile file = document.FileNode as SourceFile;
      if ( file == null )
        return string.Empty;
      return file.FilePath;
    }

    /// <summary >
    /// Binds the specified info.
    /// </summary >
    /// <param name="info">The info.</param >
    /// <param name="options">The options.</param >
    public static void Bind( ReplacementsInfo info, ReplacementSet options )
    {
      string activeFilePath = GetActiveFilePath();
      // With no active source file, Bind returns before storing options or starting to track.
      if ( string.IsNullOrEmpty( activeFilePath ) )
      {
        return;
      }
      _Options = options;
      IEnumerable<FileSourceRange> replacements = GetReplacements( info, options );
      if ( replacements == null )
      {
        return;
      }
      foreach ( FileSourceRange range in replacements )
      {
        // Paths compare case-insensitively; replacements in other files are not registered and
        // keep their ranges.
        if ( string.Compare( activeFilePath, range.File.FilePath, true ) == 0 )
        {
          Bind( info, range );
        }
      }
      // Tracking starts even when no replacement matched the active file.
      Storer.StartTracking();
    }

    /// <summary >
    /// Unbinds the specified info.
    /// </summary >
    public static void Unbind( ReplacementsInfo info )
    {
      // With the None set nothing is done, and the storer is left as it is.
      if ( _Options == ReplacementSet.None )
      {
        return;
      }
      try
      {
        // Stopping first brings every stored range to its final position before the replacements
        // are rebuilt.
        Storer.StopTracking();
        // An empty FileName means no document was tracked, so there is nothing to rebuild.
        if ( string.IsNullOrEmpty( Storer.FileName ) )
        {
          return;
        }
        IEnumerable<FileSourceRange> replacements = GetReplacements( info, _Options );
        if ( replacements == null )
        {
          return;
        }
        foreach ( FileSourceRange range in replacements )
        {
          if ( string.Compare( Storer.FileName, range.File.FilePath, true ) == 0 )
          {
            Unbind( info, range );
          }
        }
      }
      finally
      {
        // The storer is dropped even when rebuilding throws; _Options keeps its value.
        _Storer = null;
      }
    }

    /// <summary >
    /// Gets the ranges List of Replacements.
    /// </summary >
    /// <returns >List of replacements ranges that match specified set of options.</returns >
    public static IEnumerable<FileSourceRange> GetReplacements( this ReplacementsInfo info, ReplacementSet options )
    {
      List<FileSourceRange> list = new List<FileSourceRange>();
      foreach ( FileSourceRange range in info.Replacements )
      {
        ConfirmChangesMode mode = info.GetReplacementMode( range );
        // Example: with both Prompt and Silent set, replacements of either mode are selected; with
        // only Prompt, silent ones are skipped. Modes other than these two are never selected.
        bool promptOption = ( options & ReplacementSet.Prompt ) == ReplacementSet.Prompt;
        bool silentOption = ( options & ReplacementSet.Silent ) == ReplacementSet.Silent;
        if ( ( mode == ConfirmChangesMode.ConfirmBeforeApply && promptOption ) ||
          ( mode == ConfirmChangesMode.Silently && silentOption ) )
        {
          list.Add( range );
        }
      }
      return list;
    }

    /// <summary >
    /// Gets all of the changes from list of replacements.
    /// </summary >
    /// <param name="info">The info.</param >
    /// <param name="options">The options.</param >
    /// <returns >List of changes that match specified set of options.</returns >
    public static FileChangeCollection GetChanges( this ReplacementsInfo info, ReplacementSet options )
    {
      FileChangeCollection result = new FileChangeCollection();
      // A null info or the None set yields an empty collection rather than null.
      if ( info == null || options == ReplacementSet.None )
      {
        return result;
      }
      IEnumerable<FileSourceRange> replacements = GetReplacements( info, options );
      foreach ( FileSourceRange range in replacements )
      {
        // Changes of the selected replacements are appended in the order the replacements are
        // enumerated; a replacement without changes adds nothing.
        FileChangeCollection changes = info.GetChanges( range );
        if ( changes != null )
        {
          result.AddRange( changes );
        }
      }
      return result;
    }
    #endregion Methods
  }
}
