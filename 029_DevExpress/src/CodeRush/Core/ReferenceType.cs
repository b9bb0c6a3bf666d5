namespace DevExpress.CodeRush.Core {
	public enum ReferenceType {
		/// <summary>
		/// Unknown uses int.MinValue so it never collides with the 0 and 1 values below.
		/// </summary>
		Unknown = int.MinValue,
		Assembly = 0, // .Net Assembly
		ActiveX = 1 // COM Assembly
	}
}
