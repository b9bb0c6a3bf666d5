namespace DevExpress.ZenmeRix.Platform {
	/// <summary>
	/// Implemented once by each drawing platform's assembly (GDI, WPF): registers its surface and
	/// host providers, converters and text measurer with PlatformEngine. PlatformEngine finds and
	/// runs it when the assembly is loaded.
	/// </summary>
	public interface IPlatformEngineRegistration {
		void Register();
	}
}
