namespace DevExpress.CodeRush.Win32 {
	/// <summary>
	/// A COM connection point that one event sink can be advised to and unadvised from.
	/// </summary>
	public interface IComConnectionPoint {
		void Advise(object sink);
		void Unadvise();
	}
}
