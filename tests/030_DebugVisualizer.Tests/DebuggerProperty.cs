using System;
using System.Linq;
using Microsoft.VisualStudio.Debugger.Interop;

namespace DebugVisualizer.Tests {
	/// <summary>
	/// A value of the debugged program as the IDE's debugger hands it over (its property interface): its name, type and
	/// text, and its children, which the test gives.
	/// </summary>
	class DebuggerProperty : IDebugProperty3 {
		readonly string name, type, value;
		readonly DebuggerProperty[] children;

		public DebuggerProperty(string name, string type, string value, params DebuggerProperty[] children) {
			this.name = name;
			this.type = type;
			this.value = value;
			this.children = children;
		}

		public string Name => name;

		DEBUG_PROPERTY_INFO Info => new DEBUG_PROPERTY_INFO {
			bstrName = name, bstrFullName = name, bstrType = type, bstrValue = value, pProperty = this,
			dwAttrib = children.Length > 0 ? enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_OBJ_IS_EXPANDABLE : 0
		};

		public int GetPropertyInfo(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] rgpArgs, uint dwArgCount, DEBUG_PROPERTY_INFO[] pPropertyInfo) {
			pPropertyInfo[0] = Info;
			return 0;
		}

		public int EnumChildren(enum_DEBUGPROP_INFO_FLAGS dwFields, uint dwRadix, ref Guid guidFilter, enum_DBG_ATTRIB_FLAGS dwAttribFilter, string pszNameFilter, uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum) {
			ppEnum = new Children(children.Select(c => c.Info).ToArray());
			return 0;
		}

		class Children : IEnumDebugPropertyInfo2 {
			readonly DEBUG_PROPERTY_INFO[] items;
			uint next;
			public Children(DEBUG_PROPERTY_INFO[] items) { this.items = items; }
			public int GetCount(out uint pcelt) { pcelt = (uint)items.Length; return 0; }
			public int Next(uint celt, DEBUG_PROPERTY_INFO[] rgelt, out uint pceltFetched) {
				pceltFetched = 0;
				while (pceltFetched < celt && next < items.Length)
					rgelt[pceltFetched++] = items[next++];
				return pceltFetched == celt ? 0 : 1;
			}
			public int Reset() { next = 0; return 0; }
			public int Skip(uint celt) { next = Math.Min((uint)items.Length, next + celt); return 0; }
			public int Clone(out IEnumDebugPropertyInfo2 ppEnum) { ppEnum = new Children(items); return 0; }
		}

		// What the debugger's property offers beyond its value and children is not asked for here.
		const int E_NOTIMPL = unchecked((int)0x80004001);
		public int SetValueAsString(string pszValue, uint dwRadix, uint dwTimeout) => E_NOTIMPL;
		public int SetValueAsReference(IDebugReference2[] rgpArgs, uint dwArgCount, IDebugReference2 pValue, uint dwTimeout) => E_NOTIMPL;
		public int GetParent(out IDebugProperty2 ppParent) { ppParent = null; return E_NOTIMPL; }
		public int GetDerivedMostProperty(out IDebugProperty2 ppDerivedMost) { ppDerivedMost = null; return E_NOTIMPL; }
		public int GetMemoryBytes(out IDebugMemoryBytes2 ppMemoryBytes) { ppMemoryBytes = null; return E_NOTIMPL; }
		public int GetMemoryContext(out IDebugMemoryContext2 ppMemory) { ppMemory = null; return E_NOTIMPL; }
		public int GetSize(out uint pdwSize) { pdwSize = 0; return E_NOTIMPL; }
		public int GetReference(out IDebugReference2 ppReference) { ppReference = null; return E_NOTIMPL; }
		public int GetExtendedInfo(ref Guid guidExtendedInfo, out object pExtendedInfo) { pExtendedInfo = null; return E_NOTIMPL; }
		public int GetStringCharLength(out uint pLen) { pLen = 0; return E_NOTIMPL; }
		public int GetStringChars(uint buflen, ushort[] rgString, out uint pceltFetched) { pceltFetched = 0; return E_NOTIMPL; }
		public int CreateObjectID() => E_NOTIMPL;
		public int DestroyObjectID() => E_NOTIMPL;
		public int GetCustomViewerCount(out uint pcelt) { pcelt = 0; return E_NOTIMPL; }
		public int GetCustomViewerList(uint celtSkip, uint celtRequested, DEBUG_CUSTOM_VIEWER[] rgViewers, out uint pceltFetched) { pceltFetched = 0; return E_NOTIMPL; }
		public int SetValueAsStringWithError(string pszValue, uint dwRadix, uint dwTimeout, out string errorString) { errorString = null; return E_NOTIMPL; }
	}
}
