namespace DevExpress.CRDevelopmentServices {
    /// <summary>
    /// An element of a list shown grouped (such as the training window's colour settings on its
    /// options page): the group it is listed under and its own name there.
    /// </summary>
    public interface IListElement {
        string GroupName { get; }
        string ElementName { get; }
    }
}
