/*
 * Loads a Field row, either fully or filtered by the access bits in its flags. Every path first
 * reads the flags and the owning type's rid from the table stream. LoadCore then reads the name,
 * signature blob and custom attributes, and turns that rid into a TypeDef token for Parent. A
 * filtered load that rejects the field returns false before LoadCore, leaving the name, blob and
 * attributes unset.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal class MetaDataFieldRow : MetaDataMemberRow, IVisibilityRow {
		#region Private fields
		string m_Name;
		uint m_Flags;
		byte[] m_Blob;
		IList<uint> m_CustomAttributes;
		uint m_ParentID;
		uint m_Parent;
		#endregion
		public MetaDataFieldRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
			: base(table, id, scope, tableContainer) {
		}
		private uint GetParent() {
			TableStream tableStream = Scope.MetaData.TableStream;
			return tableStream.GetFieldParentType((uint)ID);
		}
		public override bool LoadWithoutInternalData() {
			FieldScheme _Field = base.GetRowData(DevExpress.ZenmeRix.AssemblyParser.TableType.Field) as FieldScheme;
			m_Flags = _Field.Flags; 
			m_ParentID = this.GetParent();
			// Only access values 4, 5 and 6 in the low three bits pass; flags 0x0016 give 6 and
			// load, while flags 0x0011 give 1 and return false.
			uint num = 7 & m_Flags;
			if(num != 4u && num != 5u && num != 6u) {
				return false;
			}
			this.LoadCore(_Field);
			this.RaiseMemberDefRowLoadedEvent(this.m_Name, num);
			return true;
		}
		public override bool LoadWithoutPrivateData() {
			FieldScheme _Field = base.GetRowData(DevExpress.ZenmeRix.AssemblyParser.TableType.Field) as FieldScheme;
			m_Flags = _Field.Flags;
			m_ParentID = this.GetParent();
			uint num = 7 & m_Flags;
			// This mode rejects only access values 0 and 1, so values 2 through 7 load.
			if(num == 0u || num == 1u) {
				return false;
			}
			this.LoadCore(_Field);
			this.RaiseMemberDefRowLoadedEvent(this.m_Name, num);
			return true;
		}
        internal override void LoadData() {
            FieldScheme _FieldScheme = GetRowData(TableType.Field) as FieldScheme;
            m_Flags = _FieldScheme.Flags;
			m_ParentID = GetParent();
            LoadCore(_FieldScheme);
			// The access bits go with the event here, unlike the event row, which passes 0.
			RaiseMemberDefRowLoadedEvent(m_Name, 0x7 & m_Flags);
        }
        private void LoadCore(FieldScheme data) {
            uint nameIndex = data.NameIndex;
            m_Name = GetStringsHeapItem(nameIndex);
            uint signature = data.Signature;
            m_Blob = GetBlobHeapItem(signature);
			// Depends on m_ParentID, which every caller sets before calling LoadCore.
			m_Parent = MetaDataToken.TokenFromRid(m_ParentID, MetaDataToken.mdtTypeDef);
            LoadCustomAttributes();
        }
        void LoadCustomAttributes() {
            m_CustomAttributes = GetCustomAttributes();
            RowHelper.CustomAttributesRidsConvert(m_CustomAttributes);
        }
        IList<uint> GetCustomAttributes() {
            TableStream tableStream = Scope.MetaData.TableStream;
            return tableStream.GetFieldCustomAttributes((uint)ID);
        }

        #region Public properties
        public string Name {
            get { return m_Name; }
        }
        public uint Flags {
            get { return m_Flags; }
        }
        public byte[] Blob {
            get { return m_Blob; }
        }
        public IList<uint> CustomAttributes {
            get { return m_CustomAttributes; }
        }
		public override uint Parent {
			get { return m_Parent; }
		}
		#endregion
	}
}
