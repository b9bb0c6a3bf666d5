namespace DevExpress.CodeRush.Decompiler.Controls
{
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for FilteredTreeList.xaml
	/// </summary>
	public partial class FilteredTreeList : UserControl
	{
		public FilteredTreeList()
		{
			InitializeComponent();
		}
	}
}
