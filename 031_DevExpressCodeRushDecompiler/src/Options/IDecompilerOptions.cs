using System.Xml.Serialization;
using DevExpress.CodeRush.Metadata.Resolving;
using DevExpress.CodeRush.Wpf.TreeView;

namespace DevExpress.CodeRush.Decompiler.Options {
    public interface IDecompilerOptions : IViewOptions {
        bool DontBlockAssemblies { get; set; }
        bool FilterOutExportedProjectReferences { get; set; }
        string CurrentLanguageBuilder { get; set; }
    }
}
