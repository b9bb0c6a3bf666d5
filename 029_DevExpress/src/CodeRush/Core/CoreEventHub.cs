using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The component a plug-in's events live on (ZenmeRixEvents derives from it). Tiles and tile
    /// visuals created for it report their mouse and cursor events back to it: each Handles*
    /// property says whether anyone subscribed, and each On* method raises the event to every
    /// subscriber, with this hub as the sender.
    /// </summary>
    public class CoreEventHub : Component
    {
        public event TileSetCursorEventHandler TileSetCursor;
        public event TileMouseEventHandler TileMouseDown;
        public event TileMouseEventHandler TileDoubleClick;
        public event TileEventHandler TileMouseEnter;
        public event TileEventHandler TileMouseLeave;
        public event TileVisualMouseEventHandler TileVisualMouseDown;
        public event TileVisualMouseEventHandler TileVisualDoubleClick;

        [Browsable(false)]
        public bool HandlesTileSetCursor { get { return TileSetCursor != null; } }
        [Browsable(false)]
        public bool HandlesTileMouseDown { get { return TileMouseDown != null; } }
        [Browsable(false)]
        public bool HandlesTileDoubleClick { get { return TileDoubleClick != null; } }
        [Browsable(false)]
        public bool HandlesTileMouseEnter { get { return TileMouseEnter != null; } }
        [Browsable(false)]
        public bool HandlesTileMouseLeave { get { return TileMouseLeave != null; } }
        [Browsable(false)]
        public bool HandlesTileVisualMouseDown { get { return TileVisualMouseDown != null; } }
        [Browsable(false)]
        public bool HandlesTileVisualDoubleClick { get { return TileVisualDoubleClick != null; } }

        protected internal virtual void OnTileSetCursor(Tile tile, EditorSetCursorEventArgs ea)
        {
            TileSetCursorEventHandler handler = TileSetCursor;
            if (handler != null)
                handler(this, new TileSetCursorEventArgs(tile, ea));
        }
        protected internal virtual void OnTileMouseDown(Tile tile, EditorMouseEventArgs ea)
        {
            TileMouseEventHandler handler = TileMouseDown;
            if (handler != null)
                handler(this, new TileMouseEventArgs(tile, ea));
        }
        protected internal virtual void OnTileDoubleClick(Tile tile, EditorMouseEventArgs ea)
        {
            TileMouseEventHandler handler = TileDoubleClick;
            if (handler != null)
                handler(this, new TileMouseEventArgs(tile, ea));
        }
        protected internal virtual void OnTileMouseEnter(Tile tile)
        {
            TileEventHandler handler = TileMouseEnter;
            if (handler != null)
                handler(this, new TileEventArgs(tile));
        }
        protected internal virtual void OnTileMouseLeave(Tile tile)
        {
            TileEventHandler handler = TileMouseLeave;
            if (handler != null)
                handler(this, new TileEventArgs(tile));
        }
        protected internal virtual void OnTileVisualMouseDown(DevExpress.ZenmeRix.Adornments.TileVisual tile, EditorMouseEventArgs ea)
        {
            TileVisualMouseEventHandler handler = TileVisualMouseDown;
            if (handler != null)
                handler(this, new TileVisualMouseEventArgs(tile, ea));
        }
        protected internal virtual void OnTileVisualDoubleClick(DevExpress.ZenmeRix.Adornments.TileVisual tile, EditorMouseEventArgs ea)
        {
            TileVisualMouseEventHandler handler = TileVisualDoubleClick;
            if (handler != null)
                handler(this, new TileVisualMouseEventArgs(tile, ea));
        }
    }
}
