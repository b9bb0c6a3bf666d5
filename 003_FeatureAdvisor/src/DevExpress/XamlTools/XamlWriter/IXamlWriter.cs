/*
 * Declares an internal contract for writing any object out as a string.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.XamlTools.Common;

namespace DevExpress.XamlTools.XamlWriter
{
    internal interface IXamlWriter
    {
        string Save(object obj);
    }
}
