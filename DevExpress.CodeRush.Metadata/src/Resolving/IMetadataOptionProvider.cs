namespace DevExpress.CodeRush.Metadata.Resolving {
	/// <summary>How assemblies are read: UseMemoryStreams reads each file into memory, so that it isn't kept open.</summary>
	public interface IMetadataOptionProvider {
		bool UseMemoryStreams { get; }
	}
}
