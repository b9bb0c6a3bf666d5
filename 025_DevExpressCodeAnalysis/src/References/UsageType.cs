namespace DevExpress.CodeAnalysis {
	/// <summary>How a reference uses its symbol: where it is declared, read, written, or both.</summary>
	public enum UsageType {
		Unknown,
		Declaration,
		Read,
		Write,
		ReadWrite
	}
}
