using System;
using System.Runtime.InteropServices;

namespace DevExpress.ZenmeRix.Interop {
	/// <summary>
	/// Task memory (see MarshalEx.SmartAllocCoTaskMem) that is freed when disposed, so a using
	/// block keeps it for exactly as long as the IDE call that reads or fills it.
	/// </summary>
	public sealed class SmartPtr : IDisposable {
		IntPtr m_Value;

		public SmartPtr(IntPtr value) {
			m_Value = value;
		}

		public IntPtr Value {
			get { return m_Value; }
		}

		public void Dispose() {
			if (m_Value == IntPtr.Zero)
				return;
			Marshal.FreeCoTaskMem(m_Value);
			m_Value = IntPtr.Zero;
		}
	}
}
