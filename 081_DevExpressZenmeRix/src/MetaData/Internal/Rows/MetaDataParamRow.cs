/*
 * Loads one Param metadata row. LoadData first fetches and converts the custom attributes linked
 * to this parameter ID. It then reads the flags, the sequence number and the name, which it
 * resolves through the strings heap.
 */
using System;
using System.Collections.Generic;

using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataParamRow : MetaDataTableRow {
		string m_Name;
		uint m_Sequence;
		uint m_Flags;
		IList<uint> m_CustomAttributes;
		public MetaDataParamRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
			: base(table, id, scope, tableContainer) {
		}
		void LoadCustomAttributes() {
			m_CustomAttributes = GetCustomAttributes();
			RowHelper.CustomAttributesRidsConvert(m_CustomAttributes);
		}
		IList<uint> GetCustomAttributes() {
			TableStream stream = Scope.MetaData.TableStream;
			return stream.GetParamCustomAttributes((uint)ID);
		}
		internal override void LoadData() {
			LoadCustomAttributes();
			ParamScheme param = GetRowData(TableType.Param) as ParamScheme;
			m_Flags = param.Flags;
			// Sequence 0 is the value that MetaDataMethodDefRow.LoadParameters treats as the
			// return-value row rather than as a real parameter.
			m_Sequence = param.Sequence;
			uint nameIndex = param.NameIndex;
			m_Name = GetStringsHeapItem(nameIndex);
		}
		public string Name { get { return m_Name; } }
		public uint Flags { get { return m_Flags; } }
		public uint Sequence { get { return m_Sequence; } }
		public IList<uint> CustomAttributes { get { return m_CustomAttributes; } }
	}
}
