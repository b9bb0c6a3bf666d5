using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.Intellisense.UI {
	// The piece of the hierarchy filter that fills its column (the class is partial).
	public partial class HierarchyFilterViewModel {
		// The column is built once, when the panel first shows: the types that declare the entries of the selected
		// list are searched in the background, with the overlay shown until SetColumn sets the column.
		void InitializeColumn() {
			CompletionSetViewModel completionSet = viewModel?.SelectedCompletionSet;
			if(completionSet == null || completionSet.Completions == null || searcher == null)
				return;
			List<string> names = completionSet.Completions.Values.Select(x => x.DisplayText).ToList();
			this.OverlayVisibility = System.Windows.Visibility.Visible;
			TaskScheduler scheduler = SynchronizationContext.Current == null ? TaskScheduler.Default : TaskScheduler.FromCurrentSynchronizationContext();
			Task.Factory.StartNew(() => searcher.GetCompletionTypeMap(names)).ContinueWith(SetColumn, scheduler);
		}
	}
}
