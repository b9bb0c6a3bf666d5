/*
 * Button and text repository items for the vertical grid that copy their settings through Assign
 * when cloned and report a fixed editor kind through IAutoEditor.
 */
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.Drawing.Imaging;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;


namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Editors {
    internal class PGRepositoryItemButtonEdit : RepositoryItemButtonEdit, IAutoEditor {
        /// <summary>
        /// A new item of this same type is built so the clone keeps its IAutoEditor kind; Assign
        /// then copies the settings.
        /// </summary>
        public override object Clone() {
            PGRepositoryItemButtonEdit item = new PGRepositoryItemButtonEdit();
            item.Assign(this);
            return item;
        }
        EditorType IAutoEditor.GetEditorType() {
            return EditorType.Button;
        }
    }

    internal class PGRepositoryItemTextEdit : RepositoryItemTextEdit, IAutoEditor {
        public override object Clone() {
            PGRepositoryItemTextEdit item = new PGRepositoryItemTextEdit();
            item.Assign(this);
            return item;
        }
        
        EditorType IAutoEditor.GetEditorType() {
            return EditorType.Text;
        }
    }    
}
