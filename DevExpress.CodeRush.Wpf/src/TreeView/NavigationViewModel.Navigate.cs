using System.Collections.Generic;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;

namespace DevExpress.CodeRush.Wpf.TreeView.Navigation {
	public partial class NavigationViewModel {
		/// <summary>The Navigate command's work: the request's node; a derived model may follow a request otherwise.</summary>
		protected virtual void Execute(NavigationCommandArgs args) => NavigateTo(args?.Node);
		/// <summary>Expands the rows of a path, from its root down, and selects its last row.</summary>
		protected ITreeListRow NavigateAlong(IEnumerable<ITreeListRow> rows) {
			ITreeListRow last = null;
			foreach (ITreeListRow row in rows) {
				if (last != null)
					provider.Expand(last);
				last = row;
			}
			if (last != null && provider != null)
				provider.SelectedRow = last;
			return last;
		}
	}
}
