/*
 * A MenuManager that builds no real menus. Initialize ignores the DTE it receives, and the
 * creation and lookup methods ignore their arguments and return new default controls, bars and a
 * default bar finder. Only Bars keeps state: it creates one DefaultMenuBars on first read and
 * reuses it until ShutDown clears it.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.VisualStudio.Menus.Default
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DefaultMenuManager : MenuManager
    {
        private MenuBars m_Bars;

        #region Protected Internals
        protected internal override void Initialize(EnvDTE.DTE applicationObject)
        {
        }

        protected internal override void ShutDown()
        {
            // The base shutdown runs first, then the cached collection is dropped, so a later read
            // of Bars builds a new one.
            base.ShutDown();
            m_Bars = null;
        }
        #endregion

        #region MenuManager Members
        public override IMenuControl CreateControl(object ctrl)
        {
            return new DefaultMenuControl();
        }

        public override IMenuControl CreateControlForCommand(string commandName, MenuBar bar, int index)
        {
            return new DefaultMenuControl();
        }

        public override MenuBar GetBar(object bar)
        {
            return new DefaultMenuBar();
        }

        public override IMenuControl GetControl(object ctrl)
        {
            return new DefaultMenuControl();
        }

        public override MenuBarFinder GetMenuBarFinder()
        {
            return new DefaultMenuBarFinder();
        }

        public override MenuBars Bars
        {
            get
            {
                if (m_Bars == null)
                    m_Bars = new DefaultMenuBars();
                return m_Bars;
            }
        }
        #endregion
    }
}
