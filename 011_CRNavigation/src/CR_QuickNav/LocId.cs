namespace CR_QuickNav
{
    /// <summary>
    /// The identifiers of the quick navigation texts in the localized string table (079's Loc);
    /// where the table holds no such text, Loc shows the English text given beside the identifier.
    /// </summary>
    internal static class LocId
    {
        public const int QuickNav = 1100;
        public const int QuickNav_Somewhere = 1101;
        public const int QuickFileNav = 1102;
    }
}
