namespace DevExpress.CodeRush.Platform {
	/// <summary>Reads values of the registry by their full key names ("HKEY_LOCAL_MACHINE\SOFTWARE\...").</summary>
	public interface IRegistryService {
		/// <summary>The value named <paramref name="valueName"/> of the key, or <paramref name="defaultValue"/> when the key holds none.</summary>
		object ReadValue(string keyName, string valueName, object defaultValue);
	}
}
