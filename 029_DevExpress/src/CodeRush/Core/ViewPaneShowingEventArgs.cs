/*
 * Carries, alongside the view pane, an active element, a declaration element and a collection of
 * references. All of them are fixed in the constructor, and no member checks them for null.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    public class ViewPaneShowingEventArgs : ViewPaneEventArgs
    {
        private IElement _ActiveElement;
        private IElement _Declaration;
        private IElementCollection _References;
        public ViewPaneShowingEventArgs(ViewPaneBase viewPane, IElement activeElement, IElement declaration, IElementCollection references) : base(viewPane)
        {
            _ActiveElement = activeElement;
            _Declaration = declaration;
            _References = references;
        }
        public IElement ActiveElement
        {
            get { return _ActiveElement; }
        }
        public IElement Declaration
        {
            get { return _Declaration; }
        }
        public IElementCollection References
        {
            get { return _References; }
        }
    }
}
