/*
 * Defines a source of Windows Forms controls, which it returns as an enumerable sequence.
 */
using DevExpress.ZenmeRix.Controls.XtraEditors;

using System.Collections.Generic;
using System.Windows.Forms;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public interface IActionControls {
		IEnumerable<Control> GetControls();
	}
}
#pragma warning restore 1591
