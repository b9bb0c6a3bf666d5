/*
 * Represents the "Usages ..." node for a type. For each scope, the collector combines the results
 * of a TypeUsagesAnalyzer and an AttributeTypeUsageAnalyzer over that scope's assemblies. It
 * converts each result to a tree row, trying method, field, property, event and then type
 * conversion, in that order. A result that none of the converters accepts stops the enumeration
 * with an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Platform.Extensions;

namespace DevExpress.CodeRush.Decompiler.DataModel.Analyze {
    public class TypeUsagesItem : AnalyzedItemBase {
        private const string NAME = "Usages ...";

        static IEnumerable<IMetadataTreeListRow> ChildrenCollector(
            IAssemblyItem scope,
            IMetadataTreeListRow currentItem,
            IAssemblyItem assemblyItem) {
            var item = (TypeUsagesItem)currentItem;
            // Each analyzer gets its own scope.Enumerate() call, so the two do not share one
            // enumeration.
            var analyzer1 = new TypeUsagesAnalyzer(scope.Enumerate(), item.Definition, assemblyItem);
            var analyzer2 = new AttributeTypeUsageAnalyzer(scope.Enumerate(), item.Definition, assemblyItem);
            IEnumerable list = analyzer1.Analyze();
            // The combined list is the non-generic IEnumerable, so results are handled as plain
            // objects and told apart only by the converters below.
            list = list.Union(analyzer2.Analyze());
            foreach(var obj in list) {
                IMetadataTreeListRow newItem;
                // The first converter that accepts a result wins, so an object that several
                // converters would take becomes a method row first; an object none of them accepts
                // throws a plain Exception.
                if(AnalyzeExt.TryConvertToMethodItem(item, obj, out newItem))
                    yield return newItem;
                else if(AnalyzeExt.TryConvertToFieldItem(item, obj, out newItem))
                    yield return newItem;
                else if(AnalyzeExt.TryConvertToPropertyItem(item, obj, out newItem))
                    yield return newItem;
                else if(AnalyzeExt.TryConvertToEventItem(item, obj, out newItem))
                    yield return newItem;
                else if(AnalyzeExt.TryConvertToTypeItem((IAnalyzeItem)item, obj, out newItem))
                    yield return newItem;
                else
                    throw new Exception();
            }
        }

        public TypeUsagesItem(IAssemblyItem item, TypeDefinition definition, IMetadataScopeProvider provider)
            : base(item, new ChildrenCollectorByScopeDelegate(ChildrenCollector), provider) {
            Definition = definition;
        }
        public TypeDefinition Definition { get; private set; }
        protected override string GetName() {
            return NAME;
        }
        public override IconKind IconKind {
            get {
                return IconKind.Event;
            }
        }
    }
}
