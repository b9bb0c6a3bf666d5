namespace DevExpress.CodeRush.Win32 {
	/// <summary>
	/// How CombineRgn joins two regions (wingdi.h RGN_*); each mode has its Win32 name and a plain
	/// one.
	/// </summary>
	public enum RegionCombineMode {
		RGN_AND = 1,
		And = RGN_AND,
		RGN_OR = 2,
		Or = RGN_OR,
		RGN_XOR = 3,
		Xor = RGN_XOR,
		RGN_DIFF = 4,
		Diff = RGN_DIFF,
		RGN_COPY = 5,
		Copy = RGN_COPY
	}
}
