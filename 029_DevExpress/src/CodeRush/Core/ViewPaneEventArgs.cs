/*
 * Base arguments holding the ViewPaneBase given to the constructor, exposed read-only to handlers
 * and subclasses.
 */
using System;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core
{
    public class ViewPaneEventArgs : EventArgs
    {
        private ViewPaneBase _ViewPane;
        public ViewPaneEventArgs(ViewPaneBase viewPane)
        {
            _ViewPane = viewPane;
        }
        public ViewPaneBase ViewPane
        {
            get { return _ViewPane; }
        }
    }
}
