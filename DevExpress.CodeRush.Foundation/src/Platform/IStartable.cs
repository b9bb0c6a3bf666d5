namespace DevExpress.CodeRush.Platform {
	/// <summary>
	/// A part the engine starts once its services are initialized (Export(typeof(IStartable))),
	/// lowest Order first, and stops in the reverse order.
	/// </summary>
	public interface IStartable {
		int Order { get; }
		void Start();
		void Stop();
	}
}
