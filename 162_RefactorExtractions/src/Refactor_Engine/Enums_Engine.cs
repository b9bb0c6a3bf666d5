namespace Refactor_Engine {
    /// <summary>
    /// Тип состояния бита в последовательности.
    /// </summary>
    public enum BitState {
        /// <summary>
        /// Pattern marks a bit whose value does not matter in the sequence.
        /// </summary>
        False,
        True,
        Pattern
    }

    /// <summary>
    /// Способ формирования элементарного выражения.
    /// </summary>
    public enum LogicalFunctionForm {
        /// <summary>
        /// Disjunctive is a sum of products; Conjuctive is a product of sums.
        /// </summary>
        Disjunctive, /* дизъюнктивная */
        Conjuctive /* конъюнктивная */
    }
} 
