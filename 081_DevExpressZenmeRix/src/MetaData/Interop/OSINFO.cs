/*
 * Mirrors a native structure of three OS-description fields for interop, caching its marshalled
 * size in Size.
 */
using System.Runtime.InteropServices;
namespace DevExpress.ZenmeRix.MetaData.Interop
{
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	internal struct OSINFO
	{
		public uint dwOSPlatformId;
		public uint dwOSMajorVersion;
		public uint dwOSMinorVersion;
		private static int m_Size;
		public static int Size
		{
			get
			{
				// Zero marks the cache as unset; three sequential uint fields marshal to 12 bytes.
				if (OSINFO.m_Size == 0)
				{
					OSINFO.m_Size = Marshal.SizeOf(typeof(OSINFO));
				}
				return OSINFO.m_Size;
			}
		}
	}
}
