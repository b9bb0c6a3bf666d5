namespace DevExpress.CodeRush.ContinuousTesting.Core {
	/// <summary>Opens a file at a line and column, both counted from 1.</summary>
	public interface INavigationService {
		void NavigateTo(string filePath, int line, int offset);
	}
}
