using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;

namespace CR_KeyMappingsWindow {
}
