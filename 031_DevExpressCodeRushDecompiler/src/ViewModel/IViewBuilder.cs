/*
 * Builds view content either from an assembly and a stack of metadata handles or from a tree row,
 * with an optional Context in both cases, and exposes the builder's options and name.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Decompiler.Options;
using DevExpress.CodeRush.Decompiler.Syntax;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    public interface IViewBuilder {
        IOptionProvider OptionProvider { get; }
        IViewOptions Options { get; }
        string Name { get; }
        object Build(IAssemblyItem assembly, Stack<Handle> path, Context context = null);
        object Build(ITreeListRow item, Context context = null);
    }
}
