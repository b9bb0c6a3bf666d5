/*
 * None is first, so an unset AttributeTarget reads as None.
 */
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Metadata.Blob;

namespace DevExpress.CodeRush.Decompiler.Syntax {
    public enum AttributeTarget {
        None,
        Assembly,
        Param,
        Return
    }
}
