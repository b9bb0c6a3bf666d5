using System;

namespace DevExpress.ZenmeRix.Interop
{
    /// <summary>
    /// Command registration flags that combine bitwise. Some members are unions: NoCustomize is
    /// NoKeyCustomize and NoButtonCustomize (0x1 | 0x2 = 0x3), and IconAndText is Pict and TextOnly
    /// (0x400 | 0x800 = 0xC00). DefDisabled, CustomText and NotInMru are the core's names for
    /// DefaultDisabled, TextChanges and NotInTBList; NoDefKeyBinding registers a command without a
    /// default key binding.
    /// </summary>
    [Flags]
    public enum CommandFlag : uint
    {
        AllowParams = 0x1000,
        AlwaysCreate = 0x8000000,
        CaseSensitive = 0x800000,
        ComboCommitsOnDrop = 0x80,
        CommandWellOnly = 0x200,
        DefaultDisabled = 0x10,
        DefaultDocked = 0x1000000,
        DefaultInvisible = 0x20,
        DontCache = 0x8000,
        DynamicItemStart = 0x100,
        DynamicVisibility = 0x40,
        FilterKeys = 0x2000,
        FixMenuController = 0x10000,
        IconAndText = 0xC00,
        NoAutoComplete = 0x80000,
        NoButtonCustomize = 0x2,
        NoCustomize = 0x3,
        NoKeyCustomize = 0x1,
        NoShowOnMenuController = 0x20000,
        NotInTBList = 0x4000000,
        NoToolbarClose = 0x2000000,
        Pict = 0x400,
        PostExec = 0x4000,
        ProfferedCmd = 0x10000000,
        RouteToDocs = 0x40000,
        StretchHorizontally = 0x40000000,
        TextMenuUseButton = 0x100000,
        TextChanges = 0x8,
        TextChangesButton = 0x400000,
        TextContextUseButton = 0x4,
        TextIsAnchorCommand = 0x20000000,
        TextMenuCtrlUseMenu = 0x200000,
        TextOnly = 0x800,
        DefDisabled = DefaultDisabled,
        CustomText = TextChanges,
        NotInMru = NotInTBList,
        NoDefKeyBinding = 0x80000000
    }
}
