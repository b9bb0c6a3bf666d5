using System;
using System.IO;

using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Decompiler.DataModel.DisassemblerTreeList;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Metadata.Resolving;

namespace DevExpress.CodeRush.Decompiler.DataModel {
    /// <summary>
    /// Tree node for an assembly that could not be loaded; the path is built as initialPath plus
    /// the assembly name with a .dll extension.
    /// </summary>
    public class AssemblyLoadingErrorItem : AssemblyNoMetadataItem {

        public AssemblyLoadingErrorItem(string initialPath, IAssemblyInfo info) : base(Path.Combine(initialPath, String.Format("{0}.dll", info.Name)) ) {
            Info = info;
            
        }
        /// <summary>
        /// Information about the assembly that could not be loaded, as passed to the constructor.
        /// </summary>
        public IAssemblyInfo Info { get; }

        public override IconKind IconKind => IconKind.FileError;
        public override string DisplayName => $"{ Name } (can't load)";
    } 
}
