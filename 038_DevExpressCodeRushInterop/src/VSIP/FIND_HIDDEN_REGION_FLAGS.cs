/*
 * Bits combine by OR, and FHR_ALL_REGIONS 0 applies no filter. Most camel-case names alias the
 * upper-case ones with the same value.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    using System;

    [Flags]
    public enum FIND_HIDDEN_REGION_FLAGS
    {
        FHR_ALL_REGIONS = 0,
        FHR_BY_CLIENT_DATA = 1,
        FHR_BY_TYPE = 2,
        FHR_CLIENT_CONTROLLED_ONLY = 0x20,
        FHR_EDITOR_CONTROLLED_ONLY = 0x10,
        FHR_ENTIRELY_WITHIN_SPAN = 0x40,
        FHR_EXACT_SPAN = 8,
        FHR_INNERMOST = 0x80,
        FHR_INTERSECTS_SPAN = 4,
        FHR_MUST_START_IN_SPAN = 0x400,
        FHR_PREFER_START_IN_SPAN = 0x200,
        FHR_VISIBLE_ONLY = 0x100,
        fhrAllRegions = 0,
        fhrByClientData = 1,
        fhrByType = 2,
        fhrClientControlledOnly = 0x20,
        fhrEditorControlledOnly = 0x10,
        fhrExactSpan = 8,
        /// <summary>
        /// fhrWithinSpan equals FHR_INTERSECTS_SPAN 4, not FHR_ENTIRELY_WITHIN_SPAN 0x40.
        /// </summary>
        fhrWithinSpan = 4
    }
}
