namespace DevExpress.CodeRush.Wpf {
	/// <summary>A service of the engine told before and after the engine starts, and before and after it stops.</summary>
	public interface IEngineListener {
		void EngineStart();
		void EngineStarted();
		void EngineStop();
		void EngineStopped();
	}
}
