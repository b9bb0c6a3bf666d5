/*
 * Extends the MethodDef row with generic argument tokens, loaded after whichever base load mode
 * succeeds.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
    internal class MetaDataMethodDefRow2 : MetaDataMethodDefRow {
		#region Constructors, destructor initializer
        uint[] m_GenericArguments;
		public MetaDataMethodDefRow2(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
			: base(table, id, scope, tableContainer) {
		}
		#endregion
		#region Protected methods
        void LoadGenericArguments() {
            m_GenericArguments = GetGenericArguments();
        }
        uint[] GetGenericArguments() {
            TableStream tableStream = Scope.MetaData.TableStream;
            List<uint> generics = tableStream.MethodGenericArguments((uint)ID);
            // The method's ID is the rid for the lookup, and RowHelper.GenericArgumentsConvert
            // turns the returned list into the array that GenericArguments exposes.
            uint[] _Generics = RowHelper.GenericArgumentsConvert(generics);
            return _Generics;
        }
        public override bool LoadWithoutPrivateData() {
            // When the base filtered load rejects the method, generic arguments are not loaded and
            // GenericArguments stays null.
            if (!base.LoadWithoutPrivateData()) return false;
            LoadGenericArguments();
            return true;
        }
        public override bool LoadWithoutInternalData() {
            if (!base.LoadWithoutInternalData()) return false;
            LoadGenericArguments();
            return true;
        }
        internal override void LoadData() {
            base.LoadData();
            LoadGenericArguments();
        }
		#endregion

        /// <summary>
        /// Reads null until one of the load methods has succeeded.
        /// </summary>
        public override uint[] GenericArguments {
            get { return m_GenericArguments; }
        }
    }
}
