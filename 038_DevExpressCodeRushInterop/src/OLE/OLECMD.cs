/*
 * One command slot for QueryStatus: the ID goes in, and the status flags come back in cmdf.
 */
namespace DevExpress.CodeRush.Interop.OLE
{
    public struct OLECMD
    {
        public uint cmdID;
        public uint cmdf;
    }
}
