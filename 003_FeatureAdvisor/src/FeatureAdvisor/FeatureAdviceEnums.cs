/*
 * Declares the two advice kinds and the ContextMenuItems flag set.
 */
using System;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;

namespace FeatureAdvisor
{
    public enum FeatureAdviceType
    {
        Template,
        Refactoring
    }

    [Flags]
    public enum ContextMenuItems
    {
        GotoCode = 0x1,
        MarkAllAsViewed = 0x2,
        ClearHistory = 0x4,
        DontShowThisTip = 0x8,
        /// <summary>
        /// 0x2 | 0x4 gives 0x6, leaving out GotoCode and DontShowThisTip; All (0xff) sets every
        /// defined bit.
        /// </summary>
        ExceptAdvice = MarkAllAsViewed | ClearHistory,
        All = 0xff
    }
}
