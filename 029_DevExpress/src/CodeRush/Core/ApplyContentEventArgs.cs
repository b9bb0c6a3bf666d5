/*
 * Event arguments for applying content, which pass the chosen submenu item to the base refactoring
 * arguments and also carry an optional smart tag context and a nested-provider flag.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    public class ApplyContentEventArgs : Refactor.Core.ApplyRefactoringEventArgs
    {
        bool _IsNestedProvider;
        public ApplyContentEventArgs(Refactor.Core.SubMenuItem selectedSubMenuItem, SmartTagContext context)
            : base(selectedSubMenuItem)
        {
            // The context may be null, because the one-argument constructor passes null here.
            _Context = context;
        }
        public ApplyContentEventArgs(Refactor.Core.SubMenuItem selectedSubMenuItem)
            : this(selectedSubMenuItem, null)
        { }
        /// <summary>
        /// Hidden from editor member lists, but still public and settable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsNestedProvider
        {
            get { return _IsNestedProvider; }
            set { _IsNestedProvider = value; }
        }
    }
}
