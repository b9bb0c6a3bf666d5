/*
 * Builds the analysis node for a type specification, such as a constructed generic type, by
 * resolving its signature to a type definition once, in the constructor. When resolution succeeds,
 * Definition and ResolvedAssembly point at the definition and the assembly that declares it. The
 * collector then offers the same category children as TypeAnalyzeItem against that assembly;
 * otherwise it yields none.
 */
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Metadata.Signatures;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    public class TypeSpecAnalyzeItem : AnalyzedItemBase {
        static IEnumerable<IMetadataTreeListRow> ChildrenCollector(
            IAssemblyItem scope,
            IMetadataTreeListRow currentItem,
            IAssemblyItem assemblyItem) {
            if(scope != assemblyItem)
                yield break;
            var item = (TypeSpecAnalyzeItem)currentItem;
            var definition = item.Definition;
            // A signature that did not resolve leaves ResolvedAssembly null, so the node has no
            // children at all.
            if(item.ResolvedAssembly == null)
                yield break;
            AssemblyItem externalAssembly = (AssemblyItem)item.ResolvedAssembly;
            if(!externalAssembly.IsSystemObject(definition))
                yield return new BaseTypesAnalyzeItem(externalAssembly, definition, item.Provider);
            if(!definition.IsSealed())
                yield return new DerivedTypesAnalyzeItem(externalAssembly, definition, item.Provider);
            if(item.Provider.Options.BaseAndDerivedTypesOnly)
                yield break;
            yield return new TypeUsagesItem(externalAssembly, definition, item.Provider);
            yield return new InstantiatedItem(externalAssembly, definition, item.Provider);
            yield return new ExtensionMethodsItem(externalAssembly, definition, item.Provider);
        }
        public TypeSpecAnalyzeItem(IAssemblyItem item, TypeSpecification typeSpec, IMetadataScopeProvider provider)
            : base(item, new ChildrenCollectorByScopeDelegate(ChildrenCollector), provider) {
            TypeSpecification = typeSpec;
            // The signature is read from item's metadata, while the resolved definition may live
            // in a different assembly, which is returned through resolvedAssembly.
            Signature = item.GetTypeSpecSignature(typeSpec);
            IAssemblyItem resolvedAssembly;
            TypeDefinition? definition = Signature.ResolveDefinition(item, out resolvedAssembly);
            // On failure, Definition keeps default(TypeDefinition) and ResolvedAssembly stays
            // null, and nothing retries the resolution later.
            if(definition != null) {
                Definition = definition.Value;
                ResolvedAssembly = resolvedAssembly;
            }
        }
        public TypeSpecification TypeSpecification { get; private set; }
        public ITypeSignature Signature { get; private set; }
        public TypeDefinition Definition { get; private set; }
        public IAssemblyItem ResolvedAssembly { get; private set; }
        /// <summary>
        /// Not cached: the icon is looked up again on each read.
        /// </summary>
        public override IconKind IconKind {
            get {
                return Definition.GetIconKind(ResolvedAssembly);
            }
        }
        protected override string GetName() {
            // Display name and icon are both read through ResolvedAssembly, where the definition lives.
            return Definition.GetDisplayName(ResolvedAssembly ?? Owner);
        }
    }
}
