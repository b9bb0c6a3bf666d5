/*
 * Loads one DeclSecurity metadata row: LoadData copies the row's action value and resolves its
 * permission set index through the blob heap, exposing the raw bytes as Blob without parsing them.
 */
using System;

using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataPermissionRow : MetaDataTableRow {
		uint m_Action;
		byte[] m_Blob;
		public MetaDataPermissionRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
			: base(table, id, scope, tableContainer) {
		}
		internal override void LoadData() {
			DeclSecurityScheme declSecurity = GetRowData(TableType.DeclSecurity) as DeclSecurityScheme;
			m_Action = declSecurity.Action;
			uint blobIndex = declSecurity.PermissionSet;
			m_Blob = GetBlobHeapItem(blobIndex);
		}
		public uint Action { get { return m_Action; } }
		public byte[] Blob { get { return m_Blob; } }
	}
}
