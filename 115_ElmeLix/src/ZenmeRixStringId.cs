namespace ElmeLix
{
    /// <summary>
    /// The identifiers of the navigation link and field hints' texts in the localized string table (079's Loc);
    /// where the table holds no such text, Loc shows the English text given beside the identifier.
    /// </summary>
    internal static class ZenmeRixStringId
    {
        public const int CR_LinkedIdentifiers_NavLinkAccept_Description = 1150;
        public const int CR_LinkedIdentifiers_NavLinkAcceptAll_Description = 1151;
        public const int CR_LinkedIdentifiers_NavLinkNext_Description = 1152;
        public const int CR_LinkedIdentifiers_NavLinkPrevious_Description = 1153;
        public const int CR_LinkedIdentifiers_NavLink_Title = 1154;
        public const int CR_LinkedIdentifiers_NavFieldNext_Description = 1155;
        public const int CR_LinkedIdentifiers_NavFieldPrevious_Description = 1156;
        public const int CR_LinkedIdentifiers_NavFieldCommit_Description = 1157;
        public const int CR_LinkedIdentifiers_NavFieldCancel_Description = 1158;
        public const int CR_LinkedIdentifiers_NavField_Title = 1159;
    }
}
