namespace DevExpress.ZenmeRix.Adornments {
  public abstract partial class TextDocumentTile {
    /// <summary>
    /// A tile made for a view reports to this document tile's event hub and stands for its object (the tiles' makers
    /// create them from the binding alone).
    /// </summary>
    protected override void OnRegisterAdornmentForView(TextViewAdornment adornment, DevExpress.CodeRush.Core.TextView view) {
      TileVisual tile = adornment as TileVisual;
      if (tile != null) {
        if (tile.Master == null)
          tile.Master = _Master;
        if (tile.Object == null)
          tile.Object = _Object;
      }
      base.OnRegisterAdornmentForView(adornment, view);
    }
  }
}
