namespace CR_GoToNextMember
{
    /// <summary>Which way the next-member commands look from the caret: to the following member or the one before.</summary>
    enum MemberSearchDirection
    {
        Down,
        Up
    }
}
