/*
 * gldeFullAttr 12 equals gldeSyntaxAttr 4 | gldeMarkerAttr 8; the other bits combine
 * independently.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    using System;

    [Flags]
    public enum GLDE_FLAGS
    {
        gldeColorizerState = 2,
        gldeDefault = 0,
        gldeFullAttr = 12,
        gldeMarkerAttr = 8,
        gldeNoReadLock = 0x10,
        gldeNoWidgetMargin = 0x20,
        gldeSubset = 1,
        gldeSyntaxAttr = 4
    }
}
