/*
 * Builds the analysis node for a type reference, resolving it lazily to the definition in the
 * assembly that declares it. Resolve fills the definition and resolvedAssembly fields together,
 * and the Definition and ResolvedAssembly properties call it on first use. Once the reference is
 * resolved, the collector builds the same category children as TypeAnalyzeItem, but against the
 * resolved assembly. An unresolved reference gets no children, a name taken from the reference
 * itself and the namespace icon.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    public class TypeRefAnalyzeItem : AnalyzedItemBase, ISupportMetadataNavigation {
        static IEnumerable<IMetadataTreeListRow> ChildrenCollector(
            IAssemblyItem scope,
            IMetadataTreeListRow currentItem,
            IAssemblyItem assemblyItem) {
            if(scope != assemblyItem)
                yield break;
            var item = (TypeRefAnalyzeItem)currentItem;
            var definition = item.Definition;
            // Definition is read first, which already runs Resolve and fills resolvedAssembly, so
            // this read normally returns the cached assembly.
            AssemblyItem externalAssembly = (AssemblyItem)item.ResolvedAssembly;
            if(externalAssembly == null)
                yield break;
            // Children are built against externalAssembly, the assembly that declares the type,
            // not against Owner; System.Object gets no base-types node, and a sealed type gets no
            // derived-types node.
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
        TypeDefinition? definition;
        IAssemblyItem resolvedAssembly;
        /// <summary>
        /// Any exception from Reference.Resolve is caught and returned as (null, null). Definition
        /// and ResolvedAssembly store the returned item, so after a failure their fields hold null
        /// and the next read tries to resolve again.
        /// </summary>
        Tuple<TypeDefinition?, IAssemblyItem> Resolve() {
            try {
                definition = Reference.Resolve(Owner, out resolvedAssembly);
                return new Tuple<TypeDefinition?, IAssemblyItem>(definition, resolvedAssembly);
            } catch {
                return new Tuple<TypeDefinition?, IAssemblyItem>(null, null);
            }
        }
        public TypeRefAnalyzeItem(IAssemblyItem item, TypeReference reference, IMetadataScopeProvider provider)
            : base(item, new ChildrenCollectorByScopeDelegate(ChildrenCollector), provider) {
            Reference = reference;
        }
        public TypeReference Reference { get; private set; }
        public TypeDefinition Definition {
            // When resolution fails this returns default(TypeDefinition); GetName and IconKind
            // test ResolvedAssembly before reading it.
            get { return definition ?? (definition = Resolve().Item1) ?? default(TypeDefinition); }
        }
        public IAssemblyItem ResolvedAssembly {
            get { return resolvedAssembly ?? (resolvedAssembly = Resolve().Item2); }
        }
        protected override string GetName() {
            if(ResolvedAssembly == null)
                return Reference.GetDisplayName(Owner);
            return Definition.GetDisplayName(ResolvedAssembly);
        }
        public override IconKind IconKind {
            get {
                if(ResolvedAssembly == null)
                    return IconKind.Namespace;
                return Definition.GetIconKind(ResolvedAssembly);
            }
        }
        public IAssemblyItem TargetAssembly {
            get {
                return ResolvedAssembly;
            }
        }
        public string NavigationPath(INavigationPathBuilder builder) {
            return NavigationPathBuilder.NavPath(TargetAssembly, Definition.NavName(TargetAssembly));
        }
    }
}
