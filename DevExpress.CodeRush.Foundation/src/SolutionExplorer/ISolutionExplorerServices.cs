using System.Collections.Generic;
using DevExpress.CodeRush.Foundation.Navigation.QuickFileNav;

namespace DevExpress.CodeRush.Foundation.SolutionExplorer {
	/// <summary>What is selected in the IDE's solution explorer.</summary>
	public interface ISolutionExplorerServices {
		bool IsVisible { get; }
		bool IsSolutionItemSelected { get; }
		string GetFirstSelectedProjectFullName();
		IEnumerable<string> GetSelectedFileNames();
		IEnumerable<string> GetSelectedProjectFullNames();
	}

	/// <summary>Selects a project, folder or file in the IDE's solution explorer.</summary>
	public interface ISolutionExplorerItemSelectionService {
		bool CanSelectItem(FileNavigationLocationInfo info);
		bool SelectItem(FileNavigationLocationInfo info);
	}
}
