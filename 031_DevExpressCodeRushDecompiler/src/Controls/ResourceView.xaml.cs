using System.Windows.Controls;

namespace DevExpress.CodeRush.Decompiler.Controls
{
	/// <summary>
	/// Interaction logic for ResourceView.xaml
	/// </summary>
	public partial class ResourceView : UserControl
	{
		public ResourceView()
		{
			InitializeComponent();
		}
	}
}
