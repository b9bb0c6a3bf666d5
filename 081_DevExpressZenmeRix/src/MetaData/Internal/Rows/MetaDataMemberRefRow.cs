/*
 * Loads one MemberRef metadata row. LoadData decodes the coded parent into a full token and reads
 * the name from the strings heap. It reads the signature bytes from the blob heap. When the parent
 * token's type is 0x01000000, it registers this row's ID against the parent's rid in three of the
 * scope's number-row lists.
 */
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataMemberRefRow : MetaDataTableRow {
		string m_Name;
		uint m_Parent;
		byte[] m_Blob;
		public MetaDataMemberRefRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
			: base(table, id, scope, tableContainer) {
		}
		internal override void LoadData() {
			MemberRefScheme memberRef = GetRowData(TableType.MemberRef) as MemberRefScheme;
			uint codedParent = memberRef.Class;
			m_Parent = MetaDataToken.TokenFromCodedToken(codedParent, 0x47);
			uint nameIndex = memberRef.NameIndex;
			m_Name = GetStringsHeapItem(nameIndex);
			uint sigIndex = memberRef.Signature;
			m_Blob = GetBlobHeapItem(sigIndex);
			// Must run after m_Parent is set, because the check reads its table type.
			AddRidToNumberRowsIfNeeded();
		}
		void AddRidToNumberRowsIfNeeded() {
			uint tableType = MetaDataToken.TypeFromToken(m_Parent);
			if (tableType == 0x01000000) {
				uint parentRid = MetaDataToken.RidFromToken(m_Parent);
				Scope.AddInternalsVisibleNumberRow(parentRid, (uint)ID);
				Scope.AddXmlNamespaceNumberRow(parentRid, (uint)ID);
				Scope.AddXmlPrefixNumberRow(parentRid, (uint)ID);
			}
		}
		public string Name { get { return m_Name; } }
		public byte[] Blob { get { return m_Blob; } }
		public uint Parent { get { return m_Parent; } }
	}
}
