/*
 * Process-wide static load flag and metadata reference; MetaDataTable sets Load only while it
 * builds rows.
 */
using DevExpress.ZenmeRix.AssemblyParser;

namespace DevExpress.ZenmeRix.MetaData.Internal
{
    internal static class LoadMethodsOption
    {
        internal static bool Load;
        internal static DevExpress.ZenmeRix.AssemblyParser.MetaData MetaData;
    }
}
