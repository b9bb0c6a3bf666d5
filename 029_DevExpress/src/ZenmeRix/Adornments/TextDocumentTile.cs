using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// A document adornment shown as a tile in each view: its views' adornments are bound to a
  /// tile frame over the document range, and it keeps the event hub that its tiles report mouse
  /// presses to and the object they stand for.
  /// </summary>
  public abstract partial class TextDocumentTile : TextDocumentAdornment {
    readonly CoreEventHub _Master;
    object _Object;

    protected TextDocumentTile(DocPoint point, CoreEventHub master)
      : this(point, point, master, null) {
    }
    protected TextDocumentTile(DocPoint start, DocPoint end, CoreEventHub master, object obj)
      : base(start, end) {
      _Master = master;
      _Object = obj;
    }

    /// <summary>
    /// A tile frame over the binding of the document range; null when the range has none.
    /// </summary>
    protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end) {
      IElementFrame binding = base.CreateBinding(view, start, end);
      if (binding == null)
        return null;
      return new TileElementFrame(binding);
    }

    public CoreEventHub Master {
      get { return _Master; }
    }
    public object Object {
      get { return _Object; }
      set { _Object = value; }
    }
  }
}
