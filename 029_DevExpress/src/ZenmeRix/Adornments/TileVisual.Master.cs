using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Adornments {
  public partial class TileVisual {
    /// <summary>The event hub (a plug-in) the tile reports its mouse presses to; null for none.</summary>
    public CoreEventHub Master {
      get { return _Master; }
      internal set { _Master = value; }
    }
  }
}
