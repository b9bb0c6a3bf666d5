using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using System.Windows.Media;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Decompiler.DataModel.Analyze;
using DevExpress.CodeRush.Decompiler.DataModel.DisassemblerTreeList;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Attributes;
using DevExpress.CodeRush.Metadata.Resolving;

namespace DevExpress.CodeRush.Decompiler.DataModel {
	/// <summary>
	/// A loaded assembly as the root row of the assembly tree: its references, its exported (forwarded) types and
	/// its namespaces that hold types, by name.
	/// </summary>
	public class AssemblyItem : Metadata.AssemblyItem, IMetadataTreeListRow, IHasChildRows, IHasAttributes, ISupportAnalyze {
		List<IMetadataTreeListRow> children;

		public AssemblyItem(IAssemblyResolver resolver, string path) : base(resolver, path) { }
		public AssemblyItem(IAssemblyResolver resolver, PEStream stream) : base(resolver, stream) { }
		public static new IAssemblyItem FromStream(IAssemblyResolver resolver, PEStream stream) => new AssemblyItem(resolver, stream);
		public static new IAssemblyItem FromStream(IAssemblyResolver resolver, string path) => new AssemblyItem(resolver, path);

		public IAssemblyItem Owner => this;
		public IconKind IconKind => IconKind.Assembly;
		public ImageSource Icon => DecompilerIconService.GetImage(IconKind);
		public bool HasChildren => HasMetadata;
		public IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider) => new AssemblyAnalyzeItem(this, provider);
		public IEnumerable<IMetadataTreeListRow> Children => children ?? (children = CollectChildren().ToList());

		IEnumerable<IMetadataTreeListRow> CollectChildren() {
			if (!HasMetadata)
				yield break;
			yield return new AssemblyRefsCollectionItem(this);
			if (Reader.ExportedTypes.Any(handle => Reader.GetExportedType(handle).IsForwarder))
				yield return new ExportedTypesItem(this);
			var namespaces = new List<IMetadataTreeListRow>();
			CollectNamespaces(Reader.GetNamespaceDefinitionRoot(), namespaces);
			foreach (var item in Extensions.Sort(namespaces))
				yield return item;
		}
		void CollectNamespaces(NamespaceDefinition definition, List<IMetadataTreeListRow> result) {
			if (definition.TypeDefinitions.Any(handle => !NamespaceItem.IsModuleType(handle)))
				result.Add(new NamespaceItem(this, definition));
			foreach (var handle in definition.NamespaceDefinitions)
				CollectNamespaces(Reader.GetNamespaceDefinition(handle), result);
		}
		/// <summary>The assembly's own attributes (none without metadata).</summary>
		public IEnumerable<IAttributeInfo> EnumerateCustomAttributes() => HasMetadata ? this.Enumerate(Definition.GetCustomAttributes()) : Enumerable.Empty<IAttributeInfo>();
		/// <summary>The types this assembly forwards to others, each resolved to its definition.</summary>
		public IEnumerable<IMetadataTreeListRow> EnumerateExportedTypes() {
			foreach (var handle in Reader.ExportedTypes) {
				ExportedType type = Reader.GetExportedType(handle);
				if (type.IsForwarder)
					yield return new ExportedTypeRefItem(this, type);
			}
		}
	}
}
