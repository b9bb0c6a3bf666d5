using System.Threading.Tasks;

namespace DevExpress.CodeRush.ContinuousTesting.Core {
	/// <summary>Shows the code coverage window and selects in it the method at the editor's selection.</summary>
	public interface ICodeCoverageWindowEngine {
		void ShowCodeCoverageWindow();
		Task LocateActive();
		void Start();
		void Stop();
	}
}
