/*
 * Reports a component as changed to the change service, only at design time and not while loading;
 * a null service is skipped.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils {
	public class DesignUtils {
		public static void FireChanged(Component component, bool loading, bool designMode, IComponentChangeService serv) {
			if(loading || !designMode) return;
			if(serv != null) {
				serv.OnComponentChanged(component, null, null, null);
			}
		}
	}
}
