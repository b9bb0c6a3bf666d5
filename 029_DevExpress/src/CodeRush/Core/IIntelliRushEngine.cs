namespace DevExpress.CodeRush.Core {
	public interface IIntelliRushEngine {
		/// <summary>
		/// The completion engine's service (DevExpress.IntelliRush.Core.IEngineService, which lives in a
		/// part above this one); the core only hands it on, so it is typed as object here.
		/// </summary>
		object EngineService { get; }
		IntelliRushOptions Options { get; }
	}
}
