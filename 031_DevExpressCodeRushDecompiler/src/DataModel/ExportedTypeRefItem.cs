/*
 * A tree row for one exported-type entry of an assembly's metadata. The constructor resolves that
 * entry once, to a type definition and to the assembly where the definition was found. The display
 * name, icon and navigation path all work from that resolved pair. Name, by contrast, reads the
 * raw entry name through the owning assembly's reader.
 */
using System.Reflection.Metadata;
using System.Text;

using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Decompiler.DataModel.DisassemblerTreeList;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;

namespace DevExpress.CodeRush.Decompiler.DataModel {
    public class ExportedTypeRefItem : ItemBase, ISupportMetadataNavigation {        
        public ExportedTypeRefItem(IAssemblyItem owner, ExportedType type) : base() {
            this.Owner = owner;
            this.Reference = type;
            // Resolution runs eagerly, here only, and its out parameter fills ResolvedAssembly.
            // Every later member depends on both values.
            this.Definition = Reference.Resolve(owner, out var resolvedAssembly);
            this.ResolvedAssembly = resolvedAssembly;
        }
        
        public ExportedType Reference { get; private set; }
        public TypeDefinition Definition { get; private set; }
        public IAssemblyItem ResolvedAssembly { get; private set; }
        public override string DisplayName => ResolvedAssembly.NameBuilder.Build(Definition, DisplayTextOptions.IgnoreNamespace | DisplayTextOptions.SignatureTypeParameters);
        /// <summary>
        /// The name handle belongs to the owner's metadata, so it must be read with the owner's
        /// reader and not the resolved assembly's.
        /// </summary>
        public override string Name => Owner.Reader.GetString(Reference.Name);
        

        /// <summary>
        /// Null means the icon has not been computed yet. After the first read of IconKind, the
        /// result is cached for the life of the row.
        /// </summary>
        private IconKind? iconKind;
        public override IconKind IconKind {
            get {
                if(iconKind.HasValue) return iconKind.Value;
                iconKind = Extensions.GetIconKind(Definition, ResolvedAssembly);
                return iconKind.Value;
            }
        }

        #region ISupportMetadataNavigation

        public IAssemblyItem TargetAssembly => ResolvedAssembly;

        public string NavigationPath(INavigationPathBuilder builder)
        {
            // The path joins the target assembly with the definition's name as seen from that same
            // assembly, so navigation lands on the definition and not on the forwarding entry.
            return NavigationPathBuilder.NavPath(TargetAssembly, MetadataPathBuilder.NavName(Definition, TargetAssembly));
        }
        #endregion ISupportMetadataNavigation

    }
}
