namespace Refactor_MoveMembers {
    /// <summary>
    /// Тип рефакторинга.
    /// </summary>
    internal enum RefactoringType {
        /// <summary>
        /// PullUp moves members to the base type, PushDown to derived types.
        /// </summary>
        PullUp,
        PushDown
    }
} 
