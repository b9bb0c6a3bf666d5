namespace DevExpress.CodeRush {
	/// <summary>The IDE's result codes of commands, under the names the package's files use.</summary>
	static class VSConstants {
		public const int S_OK = 0;
		public const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);
		public const int OLECMDERR_E_UNKNOWNGROUP = unchecked((int)0x80040104);
	}
}
