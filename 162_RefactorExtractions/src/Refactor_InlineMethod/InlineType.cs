namespace Refactor_InlineMethod {
    /// <summary>
    /// Типы встраивания метода.
    /// </summary>
    public enum InlineType {
        /// <summary>
        /// InlineAndDelete also removes the method after inlining.
        /// </summary>
        SimpleInline,
        InlineAndDelete
    }
} 
