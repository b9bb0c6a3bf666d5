/*
 * Represents an assembly file with no readable metadata as a tree item. It keeps the file path and
 * a name taken from the file name, and returns null or default for every metadata member of
 * IAssemblyItem. The item is its own Owner, and Dispose has nothing to release.
 */
using System;
using System.IO;
using System.Composition;
using System.Windows;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.DataModel;
using DevExpress.CodeRush.Metadata.DataModel.Collectors;
using DevExpress.CodeRush.Metadata.Resolving;
using DevExpress.CodeRush.Decompiler.DataModel.Analyze;
using DevExpress.CodeRush.Platform.Collections;
using DevExpress.CodeRush.Metadata.Signatures;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.DataModel
{
    public partial class AssemblyNoMetadataItem : ItemBase, IAssemblyItem
    {
        readonly string name;
        public AssemblyNoMetadataItem(string path)
        {
            FilePath = path;
            // The item stands as its own owning assembly, so rows that ask for Owner get this same
            // object.
            Owner = this;
            // The extension is dropped, so a path such as lib\Foo.dll gives the name Foo.
            name = Path.GetFileNameWithoutExtension(path);
        }

        public override string Name => name;
        public string FullName => Name;
        /// <summary>
        /// With the name Foo, the tree shows "Foo (no metadata)".
        /// </summary>
        public override string DisplayName => $"{Name} (no metadata)";
        public bool HasMetadata => false;
        public string FilePath { get; private set; }
        public override IconKind IconKind => IconKind.Assembly;

        #region IAssemblyItem

        /// <summary>
        /// Every reader member from here to the end of the region is null or default. HasMetadata
        /// being false is what tells this item apart from a loaded assembly.
        /// </summary>
        public PEStream Stream => null;
        public IAssemblyResolver Resolver => null;
        public PEReader PEReader => null;
        public MetadataReader Reader => null;
        public AssemblyDefinition Definition => default(AssemblyDefinition);
        public string Culture => null;
        public byte[] PublicKeyOrToken => null;
        public Version Version => null;
        public DisplayTextBuilder NameBuilder => null;

        #endregion

        #region IDisposable

        /// <summary>
        /// Empty because this item opens no stream or reader.
        /// </summary>
        public void Dispose()
        { }
        #endregion
    }
}
