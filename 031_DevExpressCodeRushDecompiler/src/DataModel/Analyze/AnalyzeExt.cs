/*
 * Turns raw analyzer results into tree rows for the metadata analysis view. The collector methods
 * run an analysis or read stored child data, then pass each result object to a converter. Type
 * results become either expandable TypeCollectorItem rows or plain analyze rows, depending on
 * which TryConvertToTypeItem overload is used. Method, field, property and event converters return
 * false for results of any other kind, so a collector can pick one member kind out of mixed data.
 */
namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Reflection.Metadata;

    using DevExpress.CodeRush.Decompiler.TreeViewMetadata.Analyze;
    using DevExpress.CodeRush.Metadata;
    using DevExpress.CodeRush.Metadata.Analyze;
    using DevExpress.CodeRush.Platform.Extensions;
    #endregion

    public static class AnalyzeExt {
        #region Filter delegates for analyze
        /// <summary>
        /// Walks up the parent chain recursively, skipping any parents that are themselves
        /// TypeCollectorItem. It returns the Owner of the first parent that is not one, which is
        /// the assembly the chain started from.
        /// </summary>
        public static IAssemblyItem GetInitialAssembly(this TypeCollectorItem item) {
            var parent = item.Parent;
            if(parent is TypeCollectorItem)
                return GetInitialAssembly((TypeCollectorItem)parent);
            return parent.Owner;
        }
        /// <summary>
        /// Casts the row to DetailsAnalyzeItem and yields only the method results from its
        /// ChildData. TryConvertToMethodItem rejects every other kind of result, so those are
        /// dropped silently.
        /// </summary>
        public static IEnumerable<IMetadataTreeListRow> MethodsCollector(IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem) {
            var details = (DetailsAnalyzeItem)currentItem;
            foreach(var obj in details.ChildData) {
                IMetadataTreeListRow newItem;
                if(details.TryConvertToMethodItem(obj, out newItem))
                    yield return newItem;
            }
        }
        #endregion
        /// <summary>
        /// No filter is passed to the converter. A result is therefore dropped only when a type
        /// reference or specification cannot be resolved to a definition.
        /// </summary>
        public static IEnumerable<IMetadataTreeListRow> BaseTypesCollector(this IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem) {
            var item = (TypeCollectorItemBase)currentItem;
            var analyzer = new BaseTypesAnalyzer(item.Definition, assemblyItem);
            var data = analyzer.Analyze();
            foreach(var obj in data) {
                IMetadataTreeListRow newItem;
                if(item.TryConvertToTypeItem(obj, out newItem))
                    yield return newItem;
            }
        }
        public static IEnumerable<IMetadataTreeListRow> DerivedTypesCollector(IAssemblyItem scope, IMetadataTreeListRow currentItem, IAssemblyItem assemblyItem) {
            var item = (TypeCollectorItemBase)currentItem;
            // The scope's enumerated assemblies are the search space for derived types of the
            // current row's definition.
            var analyzer = new DerivedTypesAnalyzer(scope.Enumerate(), item.Definition, assemblyItem, true);
            var result = analyzer.Analyze();
            foreach(var obj in result) {
                IMetadataTreeListRow newItem;
                if(item.TryConvertToTypeItem(obj, out newItem))
                    yield return newItem;
            }
        }
        /// <summary>
        /// Every branch resolves to a TypeDefinition before building the row. The new row is
        /// parented to item and reuses item.ChildrenCollector, so each child can be expanded in the
        /// same way as its parent. The filter sees the assembly that owns the resolved definition,
        /// not the assembly the result came from. The method returns false for a filtered or
        /// unresolvable result, and throws for any other kind of result object.
        /// </summary>
        internal static bool TryConvertToTypeItem(this TypeCollectorItemBase item, object obj, out IMetadataTreeListRow resultItem, Func<IAssemblyItem, TypeDefinition, bool> filter = null) {
            resultItem = null;
            if(obj is AnalyzeResult<TypeDefinition>) {
                var tResult = (AnalyzeResult<TypeDefinition>)obj;
                if(filter != null && !filter(tResult.Assembly, tResult.Definition))
                    return false;
                var newItem = new TypeCollectorItem((AssemblyItem)tResult.Assembly, tResult.Definition, item, item.ChildrenCollector);
                newItem.UpdateFromDefinition();
                resultItem = newItem;
                return true;
            }
            if(obj is AnalyzeResult<TypeReference>) {
                var tResult = (AnalyzeResult<TypeReference>)obj;
                IAssemblyItem owner = null;
                // Resolve reports the owning assembly through owner and returns an empty nullable
                // when no definition is found.
                var definition = tResult.Definition.Resolve(tResult.Assembly, out owner);
                if(!definition.HasValue || (filter != null && !filter(owner, definition.Value)))
                    return false;
                // The owner found by resolution is used here, because the definition may live in a
                // different assembly than the one that produced the reference.
                var newItem = new TypeCollectorItem((AssemblyItem)owner, definition.Value, item, item.ChildrenCollector);
                newItem.UpdateFromDefinition();
                resultItem = newItem;
                return true;
            }
            if(obj is AnalyzeResult<TypeSpecification>) {
                var tResult = (AnalyzeResult<TypeSpecification>)obj;
                IAssemblyItem owner = null;
                var definition = tResult.Definition.ResolveDefinition(tResult.Assembly, out owner);
                if(!definition.HasValue || (filter != null && !filter(owner, definition.Value)))
                    return false;
                var newItem = new TypeCollectorItem((AssemblyItem)owner, definition.Value, item, item.ChildrenCollector);
                newItem.UpdateFromDefinition();
                resultItem = newItem;
                return true;
            }
            throw new Exception();
        }
        #region Converters for analyze collections
        /// <summary>
        /// Unlike the internal overload, this one does not resolve anything. Each result kind is
        /// wrapped in its own analyze-row type with item's provider. It never returns false, and it
        /// throws for results that are not type definitions, references or specifications.
        /// </summary>
        public static bool TryConvertToTypeItem(this IAnalyzeItem item, object obj, out IMetadataTreeListRow resultItem) {
            resultItem = null;
            if(obj is AnalyzeResult<TypeDefinition>) {
                var tResult = (AnalyzeResult<TypeDefinition>)obj;
                resultItem = new TypeAnalyzeItem((AssemblyItem)tResult.Assembly, tResult.Definition, item.Provider);
                return true;
            }
            if(obj is AnalyzeResult<TypeReference>) {
                var tResult = (AnalyzeResult<TypeReference>)obj;
                resultItem = new TypeRefAnalyzeItem((AssemblyItem)tResult.Assembly, tResult.Definition, item.Provider);
                return true;
            }
            if(obj is AnalyzeResult<TypeSpecification>) {
                var ResultItem = (AnalyzeResult<TypeSpecification>)obj;
                resultItem = new TypeSpecAnalyzeItem((AssemblyItem)ResultItem.Assembly, ResultItem.Definition, item.Provider);
                return true;
            }
            throw new Exception();
        }
        /// <summary>
        /// This method and the field, property and event converters below all follow the same
        /// pattern. Each returns false without throwing for a result of another kind, so callers
        /// can try them in turn on one object.
        /// </summary>
        public static bool TryConvertToMethodItem(this IAnalyzeItem item, object obj, out IMetadataTreeListRow resultItem) {
            resultItem = null;
            if(!(obj is AnalyzeResult<MethodDefinition>))
                return false;
            var typedObj = (AnalyzeResult<MethodDefinition>)obj;
            resultItem = new MethodAnalyzeItem((AssemblyItem)typedObj.Assembly, typedObj.Definition, item.Provider);
            return true;
        }
        public static bool TryConvertToFieldItem(this IAnalyzeItem item, object obj, out IMetadataTreeListRow resultItem) {
            resultItem = null;
            if(!(obj is AnalyzeResult<FieldDefinition>))
                return false;
            var typedObj = (AnalyzeResult<FieldDefinition>)obj;
            resultItem = new FieldAnalyzeItem((AssemblyItem)typedObj.Assembly, typedObj.Definition, item.Provider);
            return true;
        }
        public static bool TryConvertToPropertyItem(this IAnalyzeItem item, object obj, out IMetadataTreeListRow resultItem) {
            resultItem = null;
            if(!(obj is AnalyzeResult<PropertyDefinition>))
                return false;
            var typedObj = (AnalyzeResult<PropertyDefinition>)obj;
            resultItem = new PropertyAnalyzeItem((AssemblyItem)typedObj.Assembly, typedObj.Definition, item.Provider);
            return true;
        }
        public static bool TryConvertToEventItem(this IAnalyzeItem item, object obj, out IMetadataTreeListRow resultItem) {
            resultItem = null;
            if(!(obj is AnalyzeResult<EventDefinition>))
                return false;
            var typedObj = (AnalyzeResult<EventDefinition>)obj;
            resultItem = new EventAnalyzeItem((AssemblyItem)typedObj.Assembly, typedObj.Definition, item.Provider);
            return true;
        }
        /// <summary>
        /// Lazily yields only the elements of the non-generic sequence that implement
        /// ISupportAnalyze and skips all others.
        /// </summary>
        public static IEnumerable<ISupportAnalyze> FilterSupportAnalyze(this System.Collections.IEnumerable list) {
            foreach(var raw in list)
                if(raw is ISupportAnalyze)
                    yield return (ISupportAnalyze)raw;
        }
        /// <summary>
        /// Lazily maps each row to the analyze item it creates for the given provider.
        /// </summary>
        public static IEnumerable<IMetadataTreeListRow> GetAnalyzeItem(this IEnumerable<ISupportAnalyze> rows, IMetadataScopeProvider provider) {
            foreach(var row in rows)
                yield return row.GetAnalyzeItem(provider);
        }
        #endregion
    }
}
