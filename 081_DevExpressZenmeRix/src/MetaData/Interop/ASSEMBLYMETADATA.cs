/*
 * Mirrors a native assembly-metadata structure for interop, holding version parts, a locale and
 * two counted arrays reached through unmanaged pointers. The caller sets ulProcessor and ulOS and
 * calls AllocMem to get CoTaskMem buffers of those sizes. After the buffers are filled,
 * ReadProcessors and ReadOS copy them out, and FreeMem releases them. As a struct, its methods
 * change only the copy they are called on.
 */
using System;
using System.Runtime.InteropServices;
namespace DevExpress.ZenmeRix.MetaData.Interop
{
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	internal struct ASSEMBLYMETADATA
	{
		public ushort usMajorVersion;
		public ushort usMinorVersion;
		public ushort usBuildNumber;
		public ushort usRevisionNumber;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string szLocale;
		public uint cbLocale;
		public IntPtr rProcessor;
		public uint ulProcessor;
		public IntPtr rOS;
		public uint ulOS;
		private static int m_Size;
		public void AllocMem()
		{
			// Refuses to allocate while either pointer is set, so FreeMem must run first;
			// otherwise an earlier buffer would be lost.
			if (this.rProcessor != IntPtr.Zero || this.rOS != IntPtr.Zero)
			{
				throw new InvalidOperationException("Memory has already been allocated for this ASSEMBLYMETADATA structure.");
			}
			if (this.ulProcessor > 0U)
			{
				// Sizes are count times element size; for example, ulProcessor 3 gives 12 bytes,
				// and a count of 0 leaves the pointer zero.
				this.rProcessor = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(uint)) * (int)this.ulProcessor);
			}
			if (this.ulOS > 0U)
			{
				this.rOS = Marshal.AllocCoTaskMem(OSINFO.Size * (int)this.ulOS);
			}
		}
		public void FreeMem()
		{
			if (this.rProcessor != IntPtr.Zero)
			{
				Marshal.FreeCoTaskMem(this.rProcessor);
				// Zeroing each pointer after freeing lets FreeMem run twice harmlessly and lets
				// AllocMem run again.
				this.rProcessor = IntPtr.Zero;
			}
			if (this.rOS != IntPtr.Zero)
			{
				Marshal.FreeCoTaskMem(this.rOS);
				this.rOS = IntPtr.Zero;
			}
		}
		public uint[] ReadProcessors()
		{
			// The array is sized from the count even when no buffer exists, so reading before
			// AllocMem returns that many zero entries.
			uint[] array = new uint[this.ulProcessor];
			if (this.ulProcessor == 0U || this.rProcessor == IntPtr.Zero)
			{
				return array;
			}
			for (int i = 0; i < this.ulProcessor; i++)
			{
				array[i] = (uint)Marshal.ReadInt32(this.rProcessor, i * Marshal.SizeOf(typeof(uint)));
			}
			return array;
		}
		public OSINFO[] ReadOS()
		{
			OSINFO[] array = new OSINFO[this.ulOS];
			if (this.ulOS == 0U || this.rOS == IntPtr.Zero)
			{
				return array;
			}
			for (int i = 0; i < this.ulOS; i++)
			{
				// Entry i lies at rOS plus i * OSINFO.Size, computed in 64-bit arithmetic.
				IntPtr intPtr = new IntPtr(this.rOS.ToInt64() + OSINFO.Size * i);
				array[i] = (OSINFO)Marshal.PtrToStructure(intPtr, typeof(OSINFO));
			}
			return array;
		}
		public static int Size
		{
			get
			{
				// Zero marks the size as not yet computed; concurrent first calls just compute the
				// same value.
				if (ASSEMBLYMETADATA.m_Size == 0)
				{
					ASSEMBLYMETADATA.m_Size = Marshal.SizeOf(typeof(ASSEMBLYMETADATA));
				}
				return ASSEMBLYMETADATA.m_Size;
			}
		}
	}
}
