/*
 * Loads the Module metadata row. LoadData reads the name from the strings heap and the module
 * version ID from the GUID heap. It then builds token arrays for the AssemblyRef and ModuleRef
 * tables from the bounds that GetListBounds returns.
 */
using System;

using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataModuleRow : MetaDataTableRow {
		string m_Name;
		Guid m_MVID;
		uint[] m_AssemblyReferences;
		uint[] m_ModuleReferences;
		public MetaDataModuleRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
			: base(table, id, scope, tableContainer) {
		}
		/// <summary>
		/// When TokensFromRids returns null, the reference array becomes the shared empty array.
		/// Callers of AssemblyReferences and ModuleReferences therefore get an empty array instead
		/// of null once loading has run.
		/// </summary>
		void LoadAssemblyRefs() {
			uint startIndex, endIndex;
			GetListBounds(TableType.AssemblyRef, out startIndex, out endIndex);
			m_AssemblyReferences = MetaDataToken.TokensFromRids(0x23000000, startIndex, endIndex);
			if(m_AssemblyReferences == null)
				m_AssemblyReferences = MemoryHelper.EmptyUint32Array;
		}
		void LoadModuleReferences() {
			uint startIndex, endIndex;
			GetListBounds(TableType.ModuleRef, out startIndex, out endIndex);
			m_ModuleReferences = MetaDataToken.TokensFromRids(0x1A000000, startIndex, endIndex);
			if(m_ModuleReferences == null)
				m_ModuleReferences = MemoryHelper.EmptyUint32Array;
		}
		internal override void LoadData() {
			ModuleScheme module = GetRowData(TableType.Module) as ModuleScheme;
			uint stringIndex = module.NameIndex;
			m_Name = GetStringsHeapItem(stringIndex);
			uint guidIndex = module.Mvid;
			m_MVID = GetGuidHeapItem(guidIndex);
			LoadAssemblyRefs();
			LoadModuleReferences();
		}
		public string Name { get { return m_Name; } }
		public Guid MVID { get { return m_MVID; } }
		public uint[] AssemblyReferences { get { return m_AssemblyReferences; } }
		public uint[] ModuleReferences { get { return m_ModuleReferences; } }
	}
}
