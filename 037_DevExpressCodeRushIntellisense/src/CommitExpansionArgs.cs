namespace DevExpress.CodeRush.Intellisense {
    /// <summary>
    /// What an expansion service inserts when an entry or one of its overloads is committed: the overload, the
    /// character that committed it and whether that character and empty parentheses go into the text.
    /// </summary>
    public class CommitExpansionArgs {
        public UI.SubCompletionModel Model { get; set; }
        public IMethod Method { get; set; }
        public string CommittedCharacter { get; set; }
        public bool InsertCharacter { get; set; }
        public bool InsertEmptyParens { get; set; }
    }
}
