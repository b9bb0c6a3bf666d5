/*
 * Defines an action hint component that can be placed on a design surface; both constructors
 * create a private container, and the container-taking one first adds the hint to its owner.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore.Design;

namespace DevExpress.CodeRush.PlugInCore {
    [
   Designer(typeof(ActionHintDesigner)),
   ToolboxItem(true) // Add this attribute to support placing the component on the design surface.
    ]
    public class ActionHint : ActionHintBase, ISupportInitialize {
        /// <summary>
        /// Created in InitializeComponent by both constructors, so Dispose can release it.
        /// </summary>
        Container components;

        public ActionHint(IContainer container) {
            container.Add(this);
            InitializeComponent();
        }
        public ActionHint() {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #region Component Designer generated code
        private void InitializeComponent() {
            this.components = new Container();
        }
        protected override void Dispose(bool aDisposing) {
            // Owned components are released only when disposing explicitly.
            if (aDisposing && components != null)
                components.Dispose();
            base.Dispose(aDisposing);
        }
        #endregion

        #region Design Time Support
        /// <summary>
        /// Empty ISupportInitialize hooks that subclasses may override.
        /// </summary>
        public virtual void BeginInit() { }
        public virtual void EndInit() {
        }
        #endregion
    }
}
