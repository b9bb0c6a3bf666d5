/*
 * Abstract base for one wizard choice of where consolidated code goes. Subclasses build a tree
 * visualizer on first access, and GetPosition reads the chosen position from it.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

namespace CR_DuplicateCodeUI.Consolidation
{
    public abstract class BaseWizardTargetPosition
    {
        protected BaseTreeVisualizer _TreeVisualiser = null;

        protected abstract void UpdateTreeVisualizer();

        public virtual ConsolidationPosition GetPosition()
        {
            return TreeVisualizer.GetPosition();
        }

        public BaseTreeVisualizer TreeVisualizer
        {
            get
            {
                // UpdateTreeVisualizer must assign _TreeVisualiser, or this getter returns null.
                if (_TreeVisualiser == null)
                    UpdateTreeVisualizer();
                return _TreeVisualiser;
            }
        }

        public abstract bool IsEnabled
        {
            get;
        }

        public abstract string Description
        {
            get;
        }
    }
}
