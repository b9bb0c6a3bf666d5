/*
 * Loads one Property metadata row in three modes. LoadData always loads the name, type signature
 * blob and custom attributes, then the getter and setter tokens when the table stream has
 * accessors for this property. LoadWithoutInternalData and LoadWithoutPrivateData share the same
 * code: they load nothing and return false unless accessors exist and GetAccessorsIfVisible
 * accepts them for the scope. Every loading path raises the member-loaded event with visibility 0.
 */
using System;
using System.Collections.Generic;

using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataPropertyRow : MetaDataMemberRow, IVisibilityRow {
		string m_Name;
		byte[] m_Blob;
		uint m_GetMethod;
		uint m_SetMethod;
		IList<uint> m_CustomAttributes;
		public MetaDataPropertyRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
			: base(table, id, scope, tableContainer) {
		}
		void LoadCore() {
			PropertyScheme property = GetRowData(TableType.Property) as PropertyScheme;
			uint nameIndex = property.NameIndex;
			m_Name = GetStringsHeapItem(nameIndex);
			uint sigIndex = property.Type;
			m_Blob = GetBlobHeapItem(sigIndex);
			LoadCustomAttributes();
		}
		void LoadCustomAttributes() {
			m_CustomAttributes = GetCustomAttributes();
			RowHelper.CustomAttributesRidsConvert(m_CustomAttributes);
		}
		IList<uint> GetCustomAttributes() {
			TableStream stream = Scope.MetaData.TableStream;
			return stream.GetPropertyCustomAttributes((uint)ID);
		}
		public override bool LoadWithoutInternalData() {
			// Accessors are reset to 0, so a rejected or accessor-less property reports no getter
			// or setter. The out arguments pass the setter first, then the getter.
			m_GetMethod = 0;
			m_SetMethod = 0;
			PropertyContainer accetors = GetPropertyAccessors();
			if(accetors == null || !accetors.GetAccessorsIfVisible(out m_SetMethod, out m_GetMethod, Scope))
				return false;
			// Name, blob and attributes load only after the accessor check passes, so they stay
			// unset when false is returned.
			LoadCore();
			RaiseMemberDefRowLoadedEvent(m_Name, 0);
			return true;
		}
		public override bool LoadWithoutPrivateData() {
			PropertyContainer accetors = GetPropertyAccessors();
			m_GetMethod = 0;
			m_SetMethod = 0;
			if(accetors == null || !accetors.GetAccessorsIfVisible(out m_SetMethod, out m_GetMethod, Scope))
				return false;
			LoadCore();
			RaiseMemberDefRowLoadedEvent(m_Name, 0);
			return true;
		}
		internal override void LoadData() {
			LoadCore();
			PropertyContainer accetors = GetPropertyAccessors();
			m_GetMethod = 0;
			m_SetMethod = 0;
			if(accetors != null)
				accetors.GetAccessors(out m_SetMethod, out m_GetMethod);
			RaiseMemberDefRowLoadedEvent(m_Name, 0);
		}
		PropertyContainer GetPropertyAccessors() {
			TableStream stream = Scope.MetaData.TableStream;
			return stream.PropertyAccessors((uint)ID);
		}
		public string Name { get { return m_Name; } }
		public byte[] Blob { get { return m_Blob; } }
		public uint GetMethod { get { return m_GetMethod; } }
		public uint SetMethod { get { return m_SetMethod; } }
		public IList<uint> CustomAttributes { get { return m_CustomAttributes; } }
		/// <summary>
		/// Properties report no parent token; the value is always 0.
		/// </summary>
		public override uint Parent { get { return 0; } }
	}
}
