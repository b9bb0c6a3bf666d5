namespace DevExpress.CodeRush.Core {
	#region GetAutoDeclareInfoEventHandler Event Arguments
	/// <summary>
	/// Has no sender and takes AutoDeclareInfoEventArgs.
	/// </summary>
	public delegate void GetAutoDeclareInfoEventHandler(AutoDeclareInfoEventArgs ea);
	#endregion

	/// <summary>
	/// Lets a listener supply the type the auto-declare action declares: a listener that sets Type
	/// sets UseArgs as well, and the action then takes that type instead of reading the word left of
	/// the caret. Cancel asks the action not to run.
	/// </summary>
	public class AutoDeclareInfoEventArgs : System.EventArgs {
		private string _Type = string.Empty;
		private bool _UseArgs;
		private bool _Cancel;

		public string Type {
			get { return _Type; }
			set {
				_Type = value;
				_UseArgs = !string.IsNullOrEmpty(value);
			}
		}
		public bool UseArgs {
			get { return _UseArgs; }
			set { _UseArgs = value; }
		}
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
}
