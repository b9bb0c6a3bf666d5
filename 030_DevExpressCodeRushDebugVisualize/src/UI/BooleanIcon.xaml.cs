using DevExpress.Xpf.Core;
using System.Windows.Controls;

namespace DevExpress.CodeRush.DebugVisualizer.UI {
	/// <summary>
	/// Interaction logic for BooleanIcon.xaml
	/// </summary>
	public partial class BooleanIcon : UserControl {
		/// <summary>
		/// Loads the markup that declares the imgIcon image.
		/// </summary>
		public BooleanIcon() {
			InitializeComponent();
		}
	}
}
