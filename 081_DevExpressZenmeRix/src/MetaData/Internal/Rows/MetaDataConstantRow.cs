/*
 * Decodes one Constant row: the coded Parent becomes a token, the value blob is fetched, and
 * AddConstElement parses the value and hands it to the scope, keyed by the owning row's ID. Field
 * constants go to AddConstantFieldValue and parameter defaults go to AddOptionalParameterValue;
 * property constants are parsed but not stored.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
    internal class MetaDataConstantRow : MetaDataTableRow {
        #region Private fields
        uint _Parent;
        byte[] m_Blob;
        #endregion

        public MetaDataConstantRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer) {
        }
        internal override void LoadData() {
            ConstantScheme _ConstantScheme = GetRowData(TableType.Constant) as ConstantScheme;
            uint parent = _ConstantScheme.Parent;
            _Parent = MetaDataToken.TokenFromCodedToken(parent, TableColumnType.iHasConstant);
            m_Blob = GetBlobHeapItem(_ConstantScheme.Value);
            ushort type = _ConstantScheme.Type;
            AddConstElement(type);
        }
        void AddConstElement(uint constType) {
            // An empty or missing value blob, or an owner whose token type is not one of the three
            // accepted cases, ends the work without recording anything.
            if(m_Blob == null || m_Blob.Length == 0)
                return;
            uint tableType = MetaDataToken.TypeFromToken(_Parent);
            switch(tableType) {
                case MetaDataToken.mdtFieldDef: // MdtFieldDef:
                case MetaDataToken.mdtProperty: // MdtProperty:
                case 0x08000000: break; // MdtParamDef:
                default: return;
            }

            // Any exception from the owner lookup, the byte conversion (a type value above 255
            // overflows) or parsing is swallowed by the empty catch, and the constant is not
            // recorded.
            try {
                MetaDataTableRow owner = Scope.FindRowByToken(_Parent);
                if(owner == null) return;
                // The element type byte is placed before the blob so the parser sees a type-tagged
                // value: type byte T and a 4-byte blob give a 5-byte buffer.
                List<byte> data = new List<byte>();
                data.Add(Convert.ToByte(constType));
                data.AddRange(m_Blob);
                SignatureParser parser = SignatureParser.New(data.ToArray());
                object value = parser.ReadConstantValue(this);
                SignatureParser.Release(parser);
                switch(tableType) {
                    case (MetaDataToken.mdtFieldDef):
                        Scope.AddConstantFieldValue(owner.ID, value);
                        break;
                    case (0x08000000):
                        Scope.AddOptionalParameterValue(owner.ID, value);
                        break;
                    case (MetaDataToken.mdtProperty):
                        break;
                }

            }
            catch {
            }
        }
        #region Public properties
        public uint Parent {
            get {
                return _Parent;
            }
        }
        #endregion
    }
}
