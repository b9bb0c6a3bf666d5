/*
 * Image combo box editor for the vertical grid whose only change is that it reports
 * "PGComboBoxEdit" as its editor type name.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Editors {
	internal class PGComboBoxEdit : ImageComboBoxEdit {
        public PGComboBoxEdit() {
        }
		public override string EditorTypeName { get { return "PGComboBoxEdit"; } }
	}
}
