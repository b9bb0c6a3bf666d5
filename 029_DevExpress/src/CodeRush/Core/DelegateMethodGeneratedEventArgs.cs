namespace DevExpress.CodeRush.Core {
	#region DelegateMethodGeneratedEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the generation arguments.
	/// </summary>
	public delegate void DelegateMethodGeneratedEventHandler(DelegateMethodGeneratedEventArgs ea);
	#endregion

	/// <summary>
	/// Carries the code of the method generated for a delegate.
	/// </summary>
	public class DelegateMethodGeneratedEventArgs : System.EventArgs {
		private readonly string _DelegateCode;

		public DelegateMethodGeneratedEventArgs(string delegateCode) {
			_DelegateCode = delegateCode;
		}

		public string DelegateCode {
			get { return _DelegateCode; }
		}
	}
}
