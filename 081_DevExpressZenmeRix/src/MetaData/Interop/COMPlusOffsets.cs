/*
 * Holds one interop struct and a set of unsigned constants for the metadata interop layer.
 */
namespace DevExpress.ZenmeRix.MetaData.Interop {
	using System.Runtime.InteropServices;

	/// <summary>
	/// Sequential layout keeps the two uint fields in declared order, 8 bytes in all, when
	/// marshalled.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct COR_FIELD_OFFSET {
		public uint ridOfField;
		public uint ulOffset;
	}

	/// <summary>
	/// The values run consecutively from 0x0 to 0xA.
	/// </summary>
	internal static class CorArgType {
		public const uint IMAGE_CEE_CS_END		= 0x0;
		public const uint IMAGE_CEE_CS_VOID		= 0x1;
		public const uint IMAGE_CEE_CS_I4		= 0x2;
		public const uint IMAGE_CEE_CS_I8		= 0x3;
		public const uint IMAGE_CEE_CS_R4		= 0x4;
		public const uint IMAGE_CEE_CS_R8		= 0x5;
		public const uint IMAGE_CEE_CS_PTR		= 0x6;
		public const uint IMAGE_CEE_CS_OBJECT	= 0x7;
		public const uint IMAGE_CEE_CS_STRUCT4	= 0x8;
		public const uint IMAGE_CEE_CS_STRUCT32	= 0x9;
		public const uint IMAGE_CEE_CS_BYVALUE	= 0xA;
	}
}
