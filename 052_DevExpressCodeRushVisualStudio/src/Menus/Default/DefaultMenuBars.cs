/*
 * A menu-bar collection that stores nothing: Count is 0, Exists is false, and FindByID and
 * GetMenuBar return null. Each Add overload and both indexers hand back a new DefaultMenuBar
 * without keeping it. So a bar returned by Add is not found afterwards, and the indexers return a
 * bar even though Count is 0.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.VisualStudio.Menus.Default
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DefaultMenuBars : MenuBars
    {
        #region Overrides
        public override MenuBar Add(string name)
        {
            return new DefaultMenuBar();
        }

        public override MenuBar Add(string name, BarPosition position)
        {
            return new DefaultMenuBar();
        }

        public override MenuBar Add(string name, bool temprary)
        {
            return new DefaultMenuBar();
        }

        public override bool Exists(string name)
        {
            return false;
        }

        public override MenuBar FindByID(int id)
        {
            return null;
        }

        public override void ReleaseFocus()
        {
        }

        public override MenuBar GetMenuBar(string name)
        {
            return null;
        }

        public override int Count
        {
            get { return 0; }
        }

        public override MenuBar this[int index]
        {
            get { return new DefaultMenuBar(); }
        }

        public override MenuBar this[string name]
        {
            get { return new DefaultMenuBar(); }
        }


        #endregion
    }
}
