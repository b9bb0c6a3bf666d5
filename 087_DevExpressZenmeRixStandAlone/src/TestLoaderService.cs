/*
 * Loader service stub that reports every demanded item as available and ignores every
 * registration.
 */
namespace DevExpress.ZenmeRix.StandAlone {
	using DevExpress.CodeRush.Common;

	public class TestLoaderService : ILoaderService {

		public DemandResult Demand(DemandType type, string name) {
			return DemandResult.Available;
		}

		public void RegisterDemandableItem(DemandType type, string name) {
		}
	}
}
