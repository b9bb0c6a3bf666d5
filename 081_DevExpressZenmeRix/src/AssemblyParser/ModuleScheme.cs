/*
 * Describes the Module metadata row. It keeps only the name string index and the Mvid guid heap
 * index, and steps past the other columns so the reader ends exactly at the next row.
 */
using System.Linq;

namespace DevExpress.ZenmeRix.AssemblyParser {
    internal class ModuleScheme : BaseTableScheme {
        private uint _NameIndex;
        private uint _Mvid;
        protected override BaseTableScheme ReadScheme(ByteReader reader, byte heapSize, TableRowsInfo rowsNumbers) {
            if(reader == null)
                return null;
            ModuleScheme result = new ModuleScheme();
            reader.Skip(sizeof(short)); // 1 Generation
            result._NameIndex = reader.ReadIndexForStringHeap(heapSize);
            result._Mvid = reader.ReadIndexForGuidHeap(heapSize);
            // ENCId and ENCBaseId are still read so the reader moves past both guid indexes;
            // without these reads every later row would be read from the wrong offset.
            reader.ReadIndexForGuidHeap(heapSize); // 1 ENCId
            reader.ReadIndexForGuidHeap(heapSize); // 1 ENCBaseId
            return result;
        }
        public uint Mvid { get { return _Mvid; } }
        public uint NameIndex { get { return _NameIndex; } }
        internal override TableType TableType { get { return TableType.Module; } }
    }
}
