namespace Refactor_RemoveRedundantElement {
    /// <summary>
    /// Тип избыточного присваивания.
    /// </summary>
    internal enum RedundantAssignmentType {
        /// <summary>
        /// Context where a redundant assignment was found.
        /// </summary>
        Conditional,
        Field
    }
} 
