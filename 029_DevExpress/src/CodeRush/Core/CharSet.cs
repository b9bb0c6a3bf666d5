/*
 * Names character sets, each stored as a fixed byte value. The members are not in numeric order,
 * and ANSI, not Default, is the zero that an unset field holds.
 */
namespace DevExpress.CodeRush.Core {
	#region CharSet Enumeration
	public enum CharSet : byte {
		ANSI = 0,
		Arabic = 178,
		Baltic = 186,
		ChineseBig5 = 136,
		Default = 1,
		EastEurope = 238,
		GB2312 = 134,
		Greek = 161,
		Hangeul = 129,
		Hebrew = 177,
		Johab = 130,
		Mac = 77,
		OEM = 255,
		Russian = 204,
		ShiftJIS = 128,
		Symbol = 2,
		Thai = 222,
		Turkish = 162,
		Vietnamese = 163
	}
	#endregion
}
