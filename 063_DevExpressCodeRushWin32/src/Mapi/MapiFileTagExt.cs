/*
 * Native MAPI extended file tag, where cbTag and cbEncoding give the byte lengths of the buffers
 * at lpTag and lpEncoding.
 */
using System;

namespace DevExpress.CodeRush.Win32.Mapi
{
    public struct MapiFileTagExt
    {
        public uint ulReserved;
        public uint cbTag;
        public nint lpTag;
        public uint cbEncoding;
        public nint lpEncoding;
    }
}
