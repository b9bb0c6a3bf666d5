/*
 * Supplies the shared part of an abstract collection of menu bars. Enumeration walks the abstract
 * Count and integer indexer. Indexing by VsCommonBar bypasses the collection: it asks the active
 * MenuManager's MenuBarFinder instead.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.VisualStudio.Menus
{
    public abstract class MenuBars : IEnumerable<MenuBar>
    {
        public abstract MenuBar Add(string name, DevExpress.CodeRush.VisualStudio.Menus.BarPosition position);
        public abstract MenuBar Add(string name);
        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract MenuBar Add(string name, bool temprary);
        public abstract bool Exists(string name);
        public abstract MenuBar FindByID(int id);
        public abstract void ReleaseFocus();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Reads Count again on each pass and fetches each bar through the integer indexer, so
        /// subclasses only need to supply those two members to be enumerable.
        /// </summary>
        public IEnumerator<MenuBar> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        public abstract MenuBar GetMenuBar(string name);

        /// <summary>
        /// Well-known bars are not looked up in this collection. They are resolved by the
        /// MenuBarFinder of MenuManager.ActiveManager, so the result depends on the finder of
        /// whichever manager is active.
        /// </summary>
        public MenuBar this[VsCommonBar bar]
        {
            get
            {
                MenuBarFinder mbFinder = null;
                if (MenuManager.ActiveManager != null)
                {
                    mbFinder = MenuManager.ActiveManager.GetMenuBarFinder();
                }
                return mbFinder.GetCommonBar( bar );
            }
        }

        public abstract int Count { get; }
        public abstract MenuBar this[int index] { get; }
        public abstract MenuBar this[string name] { get; }
    }
}
