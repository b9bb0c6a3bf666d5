/*
 * Defines a provider that builds a preview Control for one ColorSetting.
 */
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core {
	public interface IColorSamplePreviewProvider {
		Control GetPreview(ColorSetting setting);
	}
}
