namespace Refactor_WidenScope {
    /// <summary>
    /// Типы операций уменьшения доступности.
    /// </summary>
    public enum VariableScope {
        /// <summary>
        /// UsePicker lets the user choose the target scope.
        /// </summary>
        IncreaseByOneLevel,         /* однократное понижение */
        MaximumVisibility,          /* видимость для всех */
        UsePicker                   /* выбор пользователем */
    }
} 
