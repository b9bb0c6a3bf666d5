/*
 * A code-view hyperlink that points at metadata, given by an assembly, a target assembly full name
 * and a metadata full name.
 */
using DevExpress.CodeRush.Metadata;
using DevExpress.Xpf.CodeView.HyperLinks;

namespace DevExpress.CodeRush.Decompiler.ViewModel.Navigation {
    public interface IMetaDataLink : IHyperLink {
        IAssemblyItem Assembly { get; }
        string TargetAssemblyFullName { get; }
        string MetadataFullName { get; }
    }
}
