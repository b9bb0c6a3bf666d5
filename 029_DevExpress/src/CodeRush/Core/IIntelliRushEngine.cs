using DevExpress.IntelliRush.Core;

namespace DevExpress.CodeRush.Core {
	public interface IIntelliRushEngine {
		IEngineService EngineService { get; }
		IntelliRushOptions Options { get; }
	}
}
