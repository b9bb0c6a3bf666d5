// Stand-in for the control suite's progress bar style (see Bars.cs): a bar drawn in blocks or solid.
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {
	public enum ProgressViewStyle { Broken, Solid }
}
