namespace Refactor_CreateOverload {
    /// <summary>
    /// Тип подцели генерации перегрузок.
    /// </summary>
    public enum CreateOverloadMode {
        /// <summary>
        /// Whether overloads are generated for a method or for an interface member.
        /// </summary>
        forMethod,
        forInterface
    }
} 
