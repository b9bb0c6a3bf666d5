// Stand-in for the Windows Forms control suite that can't be had: the tab page of an MDI child form.
using System;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraTab;

namespace DevExpress.ZenmeRix.Controls.XtraTabbedMdi {
	/// <summary>The tab of one MDI child form: it shows the form's caption while the form is visible.</summary>
	public class XtraMdiTabPage : IXtraTabPage, IDisposable {
		public XtraMdiTabPage(Form mdiChild) { MdiChild = mdiChild; }
		public Form MdiChild { get; private set; }
		public string Text { get { return MdiChild == null ? string.Empty : MdiChild.Text; } }
		public bool PageVisible { get { return MdiChild != null && MdiChild.Visible; } }
		/// <summary>Lets go of the form; the form itself stays the MDI parent's to close.</summary>
		void IDisposable.Dispose() { MdiChild = null; }
	}
}
