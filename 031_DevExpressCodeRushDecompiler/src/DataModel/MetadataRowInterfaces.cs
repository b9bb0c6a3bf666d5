/*
 * Base contracts for metadata tree rows, each with a name and an owning assembly, plus navigation
 * targeting an assembly and enums for symbol kind and visibility.
 */
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;


namespace DevExpress.CodeRush.Decompiler.DataModel {

    public interface IMetadataTreeListRow : ITreeListRow, IHasIcon {
        string Name { get; }
        IAssemblyItem Owner { get; }
    }

    public interface ISupportMetadataNavigation : ISupportNavigation {
        IAssemblyItem TargetAssembly { get; }
    }

    /// <summary>
    /// No values are assigned, so the members number from 0 in declaration order and
    /// default(SymbolType) is Type.
    /// </summary>
    public enum SymbolType {
        Type, Method, Field, Event, Property,
    }

    public enum Visibility {
        CantBeReferenced,
        Private,
        Family,
        Assembly,
        FamilyAndAssembly,
        FamilyOrAssembly,
        Public,

    }
}
