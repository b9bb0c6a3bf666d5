/*
 * Adds generic argument tokens to a TypeDef row; they are filled when the base class calls the
 * LoadAdditionalData hook and are read through GenericArguments.
 */
using System.Collections.Generic;

using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows
{
    internal class MetaDataTypeDefRow2 : MetaDataTypeDefRow {
        uint[] m_GenericArguments;
        public MetaDataTypeDefRow2(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer) {
        }
        void LoadGenericArguments() {
            m_GenericArguments = GetGenericArguments();
        }
        uint[] GetGenericArguments() {
            TableStream tableStream = Scope.MetaData.TableStream;
            // The type's ID is the rid for the lookup, and RowHelper.GenericArgumentsConvert turns
            // the returned list into an array.
            List<uint> generics = tableStream.TypeGenericArguments((uint)ID);
            uint[] _Generics = RowHelper.GenericArgumentsConvert(generics);
            return _Generics;
        }
        protected override void LoadAdditionalData() {
            LoadGenericArguments();
        }

        public override uint[] GenericArguments {
            get { return m_GenericArguments; }
        }
    }
}
