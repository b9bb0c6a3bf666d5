/*
 * Scrolls the analysis tree list to newly added nodes. It subscribes to the view model's
 * node-added event on load and unsubscribes on unload, so it reacts only while the control is
 * shown.
 */
namespace DevExpress.CodeRush.Decompiler.Controls
{
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using DevExpress.CodeRush.Decompiler.ViewModel;
	using Xpf.Bars;
	using Xpf.Grid;

	/// <summary>
	/// Interaction logic for AnalyzeControl.xaml
	/// </summary>
	public partial class AnalyzeControl : UserControl
	{
		IAnalyzeViewModel Model { get { return DataContext as IAnalyzeViewModel; } }

		public AnalyzeControl()
		{
			InitializeComponent();
			Unloaded += (s, e) =>
			{
				if (Model != null)
					Model.AddedAnalyzedNode -= Model_AddedAnalyzedNode;
			};
		}

		void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Removing before adding keeps a single subscription when Loaded fires again after the
			// control is re-shown.
			Model.AddedAnalyzedNode -= Model_AddedAnalyzedNode;
			Model.AddedAnalyzedNode += Model_AddedAnalyzedNode;
		}

		void Model_AddedAnalyzedNode(object sender, System.Collections.Generic.IEnumerable<CodeRush.Wpf.TreeView.DataModel.ITreeListRow> e)
		{
			if (e != null && e.Any())
			{
				tlAnalyze.tList.View.ScrollIntoView(e.First());
			}
		}
	}
}
