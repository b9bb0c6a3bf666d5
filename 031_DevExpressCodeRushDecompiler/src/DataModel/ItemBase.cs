using System;
using System.Windows.Media;

using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Decompiler.DataModel.DisassemblerTreeList;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Wpf.Controls.ThemedIcons;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;

namespace DevExpress.CodeRush.Decompiler.DataModel {
    public abstract class ItemBase : IMetadataTreeListRow, IHasIcon {
        
        protected ItemBase() { }
        public abstract string Name { get; }
        public abstract IconKind IconKind { get; }
        
        public virtual string DisplayName => Name;
        /// <summary>
        /// Only subclasses can set the owning assembly, through the protected setter.
        /// </summary>
        public IAssemblyItem Owner { get; protected set; }


        public bool HasImageKind => true;

        /// <summary>
        /// Rows expose icons through Icon and IconKind only; reading this property always throws.
        /// </summary>
        public string IconUri {
            get {
                throw new NotSupportedException();
            }
        }

        public ImageSource Icon {
            get {
                var icon = DecompilerIconService.GetImage(IconKind);
                return icon == null ? null : icon;
            }
        }
    }
}
