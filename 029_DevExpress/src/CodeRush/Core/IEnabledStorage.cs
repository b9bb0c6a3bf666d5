namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Allows a class to store information in the config file.
	/// </summary>
	public interface IEnabledStorage {

		bool GetEnabled(bool defaultValue);
		void SaveEnabled(bool value);
	}
}
