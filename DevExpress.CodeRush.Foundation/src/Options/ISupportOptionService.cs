namespace DevExpress.CodeRush.Platform.Options {
	/// <summary>An options container that needs the options storage to read or change its state (handed in before use).</summary>
	public interface ISupportOptionService {
		IOptionsStorageService OptionsService { get; set; }
	}
}
