/*
 * A base for plug-in extensions that exposes the inherited _Name field as a designer-visible
 * ExtensionName property; its protected constructors let only subclasses create it.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    public class ExtensionBase : PlugInExtension
    {
        protected ExtensionBase(IContainer container)
            : base(container)
        {
        }

        protected ExtensionBase()
            : base()
        {
        }

        #region Simple proxies to PlugInExtension
        [Description("Name of this Extension."), Category("CodeRush")]
        public string ExtensionName
        {
            get { return _Name; }
            set { _Name = value; }
        }
        #endregion
    }
}
