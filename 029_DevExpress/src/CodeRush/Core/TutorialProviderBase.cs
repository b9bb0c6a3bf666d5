/*
 * Base class for plug-in extensions that supply a tutorial page. TutorialPath reads and writes the
 * inherited _Name field, and GetTutorialText returns empty text unless overridden.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
 /// <summary>
    /// TutorialProviderBase
    /// </summary>
    public abstract class TutorialProviderBase : PlugInExtension {
        [Category("CodeRush"), Description("Path to this tutorial page in the treelist.")]
        public string TutorialPath {
            get { return _Name; }
            set { _Name = value; }
        }
        public virtual string GetTutorialText() {
            return "";
        }
    }
}
