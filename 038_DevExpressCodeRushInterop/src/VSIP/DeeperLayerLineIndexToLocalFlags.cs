/*
 * Upper-case and camel-case names alias the same bits, so the spellings mix; for example,
 * DLI_CLOSEST | dliRightmost is 3.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    using System;

    [Flags]
    public enum DeeperLayerLineIndexToLocalFlags
    {
        DLI_AVOID_OUTER_EDGE = 4,
        DLI_CLOSEST = 1,
        DLI_DEFAULT = 0,
        DLI_RIGHTMOST = 2,
        dliClosest = 1,
        dliDefault = 0,
        dliRightmost = 2
    }
}
