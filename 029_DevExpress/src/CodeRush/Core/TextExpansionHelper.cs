using EnvDTE;
namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Default is 0 in both enums declared here.
  /// </summary>
  public enum PostEmbeddingCaretPosition {
    Default,
    Start, 
    End,
    /// <summary>The caret stays at its side of the selection: as Default (Surround With's name).</summary>
    NoChange = Default
  }

  public enum PostEmbeddingSelectionAdjustment {
		Extend,
		Clear,
		Leave,
		/// <summary>The selection grows over the embedded lines: as Extend (Surround With's name).</summary>
		IncludeSurroundingCode = Extend
	}

  /// <summary>
  /// The state of one text expansion: the view and document it writes to, the insertion point the
  /// expansion's text goes in at (moving on as text is inserted), the column the expansion started
  /// at, and the named positions its text commands store, which all nested expansions share.
  /// </summary>
  public class TextExpansionHelper : System.IDisposable {
    readonly TextView _TextView;
    readonly TextDocument _TextDocument;
    readonly System.Collections.Hashtable _Positions;
    EditPoint _InsertionPoint;
    int _StartColumn;

    public TextExpansionHelper(TextView view, TextDocument document, System.Collections.Hashtable positions) {
      if (document == null)
        throw new System.ArgumentNullException("document");
      _TextView = view;
      _TextDocument = document;
      _Positions = positions ?? new System.Collections.Hashtable();
      DevExpress.CodeRush.StructuralParser.SourcePoint start = view != null ? view.Caret.SourcePoint : new DevExpress.CodeRush.StructuralParser.SourcePoint(1, 1);
      _InsertionPoint = CodeRush.EditPoints.New(document, start, true);
      SetStartColumn();
    }

    public void SetStartColumn() {
      _StartColumn = _InsertionPoint.Column;
    }

    /// <summary>
    /// Remembers the insertion point under name, replacing a position stored under it before.
    /// </summary>
    public void StorePosition(string name) {
      StorePosition(name, false);
    }
    public void StorePosition(string name, bool anchorable) {
      if (name == null)
        throw new System.ArgumentNullException("name");
      RemovePosition(name);
      EditPoint position = _InsertionPoint.Clone();
      position.IsAnchorable = anchorable;
      _Positions[name] = position;
    }

    /// <summary>
    /// The position stored under name, or null when none is.
    /// </summary>
    public EditPoint GetPosition(string name) {
      if (name == null)
        return null;
      return _Positions[name] as EditPoint;
    }

    public void RemovePosition(string name) {
      EditPoint position = GetPosition(name);
      if (position == null)
        return;
      _Positions.Remove(name);
      position.Dispose();
    }

    /// <summary>
    /// Releases the insertion point; the shared positions stay for the outer expansion.
    /// </summary>
    public void Dispose() {
      if (_InsertionPoint != null) {
        _InsertionPoint.Dispose();
        _InsertionPoint = null;
      }
    }

    public EditPoint InsertionPoint { get { return _InsertionPoint; } }
    public TextDocument TextDocument { get { return _TextDocument; } }
    public TextView TextView { get { return _TextView; } }
    public int StartColumn { get { return _StartColumn; } }
  }
}
