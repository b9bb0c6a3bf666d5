/*
 * Event arguments that carry the same pane, active element, declaration and references as the
 * showing event, plus a boolean availability flag that any holder can read or set.
 */
namespace DevExpress.CodeRush.Core
{
    using DevExpress.CodeRush.StructuralParser;

    public class ViewPaneAvailabilityEventArgs : ViewPaneShowingEventArgs
    {
        /// <summary>
        /// Starts false, as a default bool field, until IsAvailable is assigned.
        /// </summary>
        private bool _IsAvailable;

        /// <summary>
        /// Passes all four arguments straight to the base constructor and adds no logic of its own.
        /// </summary>
        public ViewPaneAvailabilityEventArgs(ViewPaneBase viewPane, IElement activeElement, IElement declaration, IElementCollection references) : base(viewPane, activeElement, declaration, references)
        {
        }

        public bool IsAvailable
        {
            get
            {
                return this._IsAvailable;
            }
            set
            {
                this._IsAvailable = value;
            }
        }
    }
}
