namespace DevExpress.CodeRush.Platform {
	/// <summary>
	/// A service of the engine, exported to its composition (Export(typeof(IService))): the engine
	/// initializes each one when it starts and finalizes it when it stops; Name tells them apart.
	/// </summary>
	public interface IService {
		string Name { get; }
		void InitializeService();
		void FinalizeService();
		/// <summary>Called once every service is initialized.</summary>
		void ServicesInitialized();
		/// <summary>Called once every service is finalized.</summary>
		void ServicesFinalized();
	}
}
