using DevExpress.CodeRush.ContinuousTesting.Options;
using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.ContinuousTesting.Core {
	/// <summary>Continuous testing in the IDE: its coverage, options and the actions the coverage window runs.</summary>
	public interface IContinuousTestingEngine {
		IContinuousTestingService ContinuousTestingService { get; }
		INavigationService NavigationService { get; }
		IActionServices ActionServices { get; }
		ContinuousTestingOptions Options { get; }
		/// <summary>The coverage window's hint is not shown again.</summary>
		void ShouldNotShowWindowHint();
		void Start();
		void Stop();
	}
}
