using System;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
  /// <summary>
  /// A visual tile on a text view (a smart tag, an icon, a collapsed region's banner) that takes
  /// the mouse: the view hands it its mouse events, and presses and double clicks are passed on
  /// to the event hub that owns the tile, with the object the tile stands for. Its fill and border
  /// colors are bound properties.
  /// </summary>
  public partial class TileVisual : VisualObjectAdornment, IMouseSensitive {
    const string STR_FillColor = "FillColor";
    const string STR_BorderColor = "BorderColor";
    CoreEventHub _Master;
    readonly ColorProperty _FillColorProperty;
    readonly ColorProperty _BorderColorProperty;
    object _Object;
    TextView _TextView;
    Cursor _Cursor = Cursor.Default;

    public TileVisual(IElementFrame binding)
      : this(binding, null, null) {
    }
    public TileVisual(IElementFrame binding, CoreEventHub master, object obj)
      : base(binding) {
      _Master = master;
      _Object = obj;
      _FillColorProperty = (ColorProperty)RegisterProperty(STR_FillColor, new ColorProperty(Color.Zero));
      _BorderColorProperty = (ColorProperty)RegisterProperty(STR_BorderColor, new ColorProperty(Color.Zero));
    }

    public event EditorMouseEventHandler MouseDown;
    public event EditorMouseEventHandler MouseEnter;
    public event EditorMouseEventHandler MouseLeave;
    public event EditorMouseEventHandler MouseMove;
    public event EditorMouseEventHandler MouseUp;
    public event EditorMouseEventHandler MouseDoubleClick;
    public event CursorEventHandler CursorSetter;
    public event CursorEventHandler CursorGetter;

    static void Raise(EditorMouseEventHandler handler, EditorMouseEventArgs ea) {
      if (handler != null)
        handler(ea);
    }

    public virtual void OnMouseEnter(EditorMouseEventArgs ea) {
      Raise(MouseEnter, ea);
    }
    public virtual void OnMouseLeave(EditorMouseEventArgs ea) {
      Raise(MouseLeave, ea);
    }
    public virtual void OnMouseMove(EditorMouseEventArgs ea) {
      Raise(MouseMove, ea);
    }
    public virtual void OnMouseUp(EditorMouseEventArgs ea) {
      Raise(MouseUp, ea);
    }
    public virtual void OnMouseDown(EditorMouseEventArgs ea) {
      Raise(MouseDown, ea);
      if (_Master != null && _Master.HandlesTileVisualMouseDown)
        _Master.OnTileVisualMouseDown(this, ea);
    }
    public virtual void OnDoubleClick(EditorMouseEventArgs ea) {
      Raise(MouseDoubleClick, ea);
      if (_Master != null && _Master.HandlesTileVisualDoubleClick)
        _Master.OnTileVisualDoubleClick(this, ea);
    }

    /// <summary>
    /// The tile's geometry in its own coordinates (its location at the origin), where Render
    /// draws.
    /// </summary>
    protected ElementFrameGeometry CalculateTileRenderGeometry() {
      return CalculateGeometry().ToLocation();
    }

    public void SetTextView(TextView textView) {
      _TextView = textView;
    }

    /// <summary>
    /// The cursor over the tile; Default leaves the view's own. Setting it sets the cursor of
    /// the element that shows the tile (CursorSetter); reading it asks that element
    /// (CursorGetter) when it answers.
    /// </summary>
    public Cursor Cursor {
      get {
        if (CursorGetter == null)
          return _Cursor;
        CursorEventArgs ea = new CursorEventArgs(_Cursor);
        CursorGetter(ea);
        return ea.Cursor;
      }
      set {
        _Cursor = value;
        if (CursorSetter != null)
          CursorSetter(new CursorEventArgs(value));
      }
    }
    public TextView TextView {
      get { return _TextView; }
    }
    public object Object {
      get { return _Object; }
      set { _Object = value; }
    }
    public Rect Bounds {
      get { return CalculateGeometry().Bounds; }
    }
    public ColorProperty FillColorProperty {
      get { return _FillColorProperty; }
    }
    public ColorProperty BorderColorProperty {
      get { return _BorderColorProperty; }
    }
  }
}
