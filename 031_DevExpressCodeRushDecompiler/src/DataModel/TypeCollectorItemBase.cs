/*
 * Serves as the base for tree rows that are bound to one type definition in an owning assembly and
 * load their children asynchronously. CollectChildren goes through each assembly in Scope and
 * calls the ChildrenCollector delegate with that assembly, this row and Owner. It yields the
 * results into a sorted list and advances progress after each assembly. Scope comes from the
 * owner's resolver. UpdateFromDefinition refreshes Name and IconKind from the definition.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.DataModel;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Decompiler.DataModel.Analyze;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Platform.Collections;
using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeRush.Decompiler.DataModel
{
    public abstract class TypeCollectorItemBase : AsyncChildrenCollectorBase<IAssemblyItem>, IMetadataTreeListRow, ISupportAnalyze
    {
        public TypeCollectorItemBase(IAssemblyItem item, TypeDefinition definition, ChildrenCollectorByScopeDelegate childrenCollector)
            : base(false)
        {
            Owner = item;
            Definition = definition;
            ChildrenCollector = childrenCollector;
        }

        public ChildrenCollectorByScopeDelegate ChildrenCollector { get; private set; }

        /// <summary>
        /// Children go into a sorted collection, so rows stay in comparer order as the asynchronous
        /// collection adds them.
        /// </summary>
        protected override IList<ITreeListRow> CreateInternalList() => new SortedCollection<ITreeListRow>(new DefaultTreeListRowComparer());

        protected override IEnumerable<ITreeListRow> CollectChildren(IEnumerable<IAssemblyItem> scope, AsyncChildrenCollectorBase<IAssemblyItem>.AsyncRowCollectorOperation operation)
        {
            foreach (var assemblyItem in scope)
            {
                // The delegate receives the scope assembly first, then this row, then the owning
                // assembly. Subclasses such as the base-types collector rely on this order to
                // compare scope with owner.
                foreach (var item in ChildrenCollector(assemblyItem, this, Owner))
                    yield return item;

                // Progress advances by one per assembly, after that assembly's children are
                // yielded; three scoped assemblies give three steps.
                operation.ProgressInfo = operation.ProgressInfo.Increment(1);
            }
        }

        public void UpdateFromDefinition()
        {
            // This needs an owner with a NameBuilder. AssemblyNoMetadataItem returns null there,
            // so calling this for such an owner throws NullReferenceException.
            Name = Owner.NameBuilder.Build(Definition, DisplayTextOptions.Name | DisplayTextOptions.TypeParameters);
            IconKind = Definition.GetIconKind(Owner);
        }

        /// <summary>
        /// Each call creates a new analysis row for the same owner and definition, scoped by the
        /// given provider.
        /// </summary>
        public IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider) => new TypeAnalyzeItem(Owner, Definition, provider);

        public IAssemblyItem Owner { get; protected set; }
        public TypeDefinition Definition { get; private set; }
        public IconKind IconKind { get; protected set; }
        public string Name { get; protected set; }

        #region IMetadataTreeListRow
        public override string DisplayName => Name;
        public bool HasImageKind => true;
        public string IconUri => null;
        public ImageSource Icon => DecompilerIconService.GetImage(IconKind);
        #endregion

        /// <summary>
        /// The owner's Resolver must be an IMetadataScopeProvider. A null resolver, as on
        /// AssemblyNoMetadataItem, throws NullReferenceException, and any other resolver type
        /// throws InvalidCastException.
        /// </summary>
        public override IEnumerable<IAssemblyItem> Scope => ((IMetadataScopeProvider)Owner.Resolver).Scope;
    }
}
