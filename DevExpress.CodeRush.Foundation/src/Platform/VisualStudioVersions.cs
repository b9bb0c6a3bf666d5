namespace DevExpress.CodeRush.Platform {
	/// <summary>The versions of the IDE the engine tells apart.</summary>
	public enum VisualStudioVersions {
		Unknown,
		Default,
		VS2013Express,
		VS14,
		VS15
	}
}
