using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.CodeRush.PlugInCore
{
    public partial class StandardPlugIn
    {
        /// <summary>
        /// Whether the tile was added by this plug-in: its document tile named this plug-in as the event hub its tiles report
        /// to (the tile mouse events of every plug-in's tiles reach the handlers the plug-ins share).
        /// </summary>
        protected bool TileVisualIsOurs(TileVisual tile)
        {
            return tile != null && tile.Master == this;
        }
    }
}
