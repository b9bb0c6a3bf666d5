/*
 * Implements ILoaderService with nothing to load: every demand reports NotPresent, and registering
 * a demandable item is ignored.
 */
using DevExpress.CodeRush.Common;

namespace DevExpress.ZenmeRix.StandAlone {
	public class TestLoaderService : ILoaderService {
		public DemandResult Demand(DemandType type, string name) {
			return DemandResult.NotPresent;
		}
		public void RegisterDemandableItem(DemandType type, string name) {}
	}
}
