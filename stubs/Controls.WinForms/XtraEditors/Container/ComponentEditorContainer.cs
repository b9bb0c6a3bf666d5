// Stand-in for the control suite's editor container, which no registry serves: a component
// that holds the repository items its editors share (the bar manager is one).
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Container {
	public class ComponentEditorContainer : Component {
		public ComponentEditorContainer() { RepositoryItems = new RepositoryItemCollection(); }
		public RepositoryItemCollection RepositoryItems { get; private set; }
	}
}
