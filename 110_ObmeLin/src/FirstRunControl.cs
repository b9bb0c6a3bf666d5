/*
 * Exposes the first-run choices from the designer-built check boxes as read-only NewUser and
 * Expert flags and a settable LoadManually flag. The two user-type boxes share RadioGroupIndex 1,
 * so checking one unchecks the other.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace ObmeLin
{
    public partial class FirstRunControl : ZenmeRixUserControl
    {
        public FirstRunControl()
        {
            InitializeComponent();
        }

        public bool NewUser
        {
            get { return chkNewUser.Checked; }
        }

        public bool Expert
        {
            get { return chkExpert.Checked; }
        }
        public bool LoadManually
        {
            get { return chkLoadManually.Checked; }
            set { chkLoadManually.Checked = value; }
        }
    }
}
