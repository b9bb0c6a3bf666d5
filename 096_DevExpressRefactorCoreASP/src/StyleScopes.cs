namespace DevExpress.Refactor.Core.ASP {
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;


    #region Styling Enums

    /// <summary>
    /// Names whether a style scope is qualified or universal: a style of one kind of element
    /// (HtmlElement) or a class any element may take (Class).
    /// </summary>
    public enum StyleScopes {
        Qualified,
        Universal,
        HtmlElement = Qualified,
        Class = Universal
    }

    #endregion
}
