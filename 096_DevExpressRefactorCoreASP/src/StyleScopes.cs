namespace DevExpress.Refactor.Core.ASP {
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;


    #region Styling Enums

    /// <summary>
    /// Names whether a style scope is qualified or universal.
    /// </summary>
    public enum StyleScopes {
        Qualified,
        Universal
    }

    #endregion
}
