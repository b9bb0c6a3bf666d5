/*
 * Base for factories that build text document adornments: Create defers to the subclass's
 * CreateCore, and CreatesValueAdornments stays false unless a subclass overrides it.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace CR_DebuggerVisualizer
{
    abstract class AdornmentFactory : IAdornmentFactory
    {
        public TextDocumentAdornment Create()
        {
            return CreateCore();
        }

        public virtual bool CreatesValueAdornments
        {
            get
            {
                return false;
            }
        }

        protected abstract TextDocumentAdornment CreateCore();
    }
}
