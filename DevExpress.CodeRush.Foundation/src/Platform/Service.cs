namespace DevExpress.CodeRush.Platform {
	/// <summary>
	/// Base of the engine's services: a derived service overrides only the steps it needs.
	/// </summary>
	public abstract class Service : IService {
		public abstract string Name { get; }
		public virtual void InitializeService() {
		}
		public virtual void FinalizeService() {
		}
		public virtual void ServicesInitialized() {
		}
		public virtual void ServicesFinalized() {
		}
	}
}
