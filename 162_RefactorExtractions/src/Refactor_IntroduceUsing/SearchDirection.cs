namespace Refactor_IntroduceUsing {
    /// <summary>
    /// Типы направлений сканирования объявлений.
    /// </summary>
    public enum SearchDirection {
        /// <summary>
        /// Order of namespace scopes searched for existing declarations.
        /// </summary>
        NestedInner,        /* во вложенное пространство имен */
        NestedParent,       /* во внешнее пространство имен */
        SurroundPrevious,   /* выше по объявлениям */
        SurroundNext        /* ниже по объявлениям */
    }
} 
