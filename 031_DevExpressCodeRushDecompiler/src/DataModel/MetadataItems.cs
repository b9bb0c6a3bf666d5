using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Decompiler.DataModel.Analyze;
using DevExpress.CodeRush.Decompiler.DataModel.DisassemblerTreeList;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.DisplayText;

namespace DevExpress.CodeRush.Decompiler.DataModel {
	/// <summary>The References folder of an assembly row: a row for each assembly it references.</summary>
	public class AssemblyRefsCollectionItem : ItemWithChildrenBase {
		public const string NAME = "References";
		public AssemblyRefsCollectionItem(IAssemblyItem owner) : base(owner, CollectReferences) { }
		public override string Name => NAME;
		public override IconKind IconKind => IconKind.Folder;
		static IEnumerable<IMetadataTreeListRow> CollectReferences(IMetadataTreeListRow row, IAssemblyItem assembly) {
			var reader = assembly.Reader;
			return reader.AssemblyReferences.Select(handle => (IMetadataTreeListRow)new AssemblyReferenceItem(assembly, reader.GetAssemblyReference(handle))).Sort();
		}
	}

	/// <summary>A referenced assembly, shown by its name.</summary>
	public class AssemblyReferenceItem : ItemBase {
		public AssemblyReferenceItem(IAssemblyItem owner, AssemblyReference definition) {
			Owner = owner;
			Definition = definition;
		}
		public AssemblyReference Definition { get; }
		public override string Name => Owner.NameBuilder.Build(Definition, DisplayTextOptions.Name);
		public override IconKind IconKind => IconKind.Reference;
	}

	/// <summary>A namespace of an assembly (by its full name): its types that no other type nests (but the module's type).</summary>
	public class NamespaceItem : ItemWithChildrenBase {
		public NamespaceItem(IAssemblyItem owner, NamespaceDefinition definition) : base(owner, CollectTypes) {
			Definition = definition;
		}
		public NamespaceDefinition Definition { get; }
		public override string Name => Owner.NameBuilder.Build(Definition, DisplayTextOptions.FullName);
		public override IconKind IconKind => IconKind.Namespace;
		/// <summary>The first type of each module (&lt;Module&gt;) holds its global members, not a type of the code.</summary>
		public static bool IsModuleType(TypeDefinitionHandle handle) => System.Reflection.Metadata.Ecma335.MetadataTokens.GetRowNumber(handle) == 1;
		static IEnumerable<IMetadataTreeListRow> CollectTypes(IMetadataTreeListRow row, IAssemblyItem assembly) {
			var reader = assembly.Reader;
			return ((NamespaceItem)row).Definition.TypeDefinitions
				.Where(handle => reader.GetTypeDefinition(handle).GetDeclaringType().IsNil && !IsModuleType(handle))
				.Select(handle => (IMetadataTreeListRow)new TypeDefItem(assembly, handle)).Sort();
		}
	}

	/// <summary>
	/// A type: its base and derived types (groups collected in the background), its nested types, fields, methods (but
	/// property and event accessors), properties and events.
	/// </summary>
	public class TypeDefItem : ItemWithChildrenBase, ISupportMetadataNavigation, ISupportAnalyze {
		public TypeDefItem(IAssemblyItem owner, TypeDefinitionHandle handle) : base(owner, CollectMembers) {
			Handle = handle;
			Definition = owner.Reader.GetTypeDefinition(handle);
		}
		public TypeDefinitionHandle Handle { get; }
		public TypeDefinition Definition { get; }
		public override string Name => Owner.NameBuilder.Build(Definition, DisplayTextOptions.Name | DisplayTextOptions.TypeParameters);
		public override IconKind IconKind => Definition.GetIconKind(Owner);
		public IAssemblyItem TargetAssembly => Owner;
		public string NavigationPath(Wpf.TreeView.Navigation.INavigationPathBuilder builder)
			=> NavigationPathBuilder.NavPath(TargetAssembly, MetadataPathBuilder.NavName(Definition, TargetAssembly));

		public IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider) => new TypeAnalyzeItem(Owner, Definition, provider);
		static IEnumerable<IMetadataTreeListRow> CollectMembers(IMetadataTreeListRow row, IAssemblyItem assembly) {
			var type = (TypeDefItem)row;
			var reader = assembly.Reader;
			var definition = type.Definition;
			var groups = new List<IMetadataTreeListRow>();
			if (assembly.ValidForBaseType(definition))
				groups.Add(new BaseTypeCollectorItem(assembly, definition));
			if (assembly.ValidForDerivedType(definition))
				groups.Add(new DerivedTypeCollectorItem(assembly, definition));
			var nested = definition.GetNestedTypes().Select(handle => (IMetadataTreeListRow)new TypeDefItem(assembly, handle));
			var fields = definition.GetFields().Select(handle => (IMetadataTreeListRow)new FieldDefItem(assembly, reader.GetFieldDefinition(handle)));
			var methods = definition.GetMethods().Where(handle => !handle.IsAccessorMethod(reader, definition))
				.Select(handle => (IMetadataTreeListRow)new MethodDefItem(assembly, handle));
			var properties = definition.GetProperties().Select(handle => (IMetadataTreeListRow)new PropertyDefItem(assembly, reader.GetPropertyDefinition(handle), definition));
			var events = definition.GetEvents().Select(handle => (IMetadataTreeListRow)new EventDefItem(assembly, reader.GetEventDefinition(handle), definition));
			return groups.Concat(nested.Sort()).Concat(fields.Sort()).Concat(methods.Sort()).Concat(properties.Sort()).Concat(events.Sort()).ToList();
		}
	}

	/// <summary>A method, shown with its parameter types.</summary>
	public class MethodDefItem : ItemBase, ISupportAnalyze {
		public MethodDefItem(IAssemblyItem owner, MethodDefinitionHandle handle) {
			Owner = owner;
			Handle = handle;
			Definition = owner.Reader.GetMethodDefinition(handle);
		}
		public MethodDefinitionHandle Handle { get; }
		public MethodDefinition Definition { get; }
		public override string Name => Owner.NameBuilder.Build(Definition, DisplayTextOptions.DisplayName);
		public IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider) => new MethodAnalyzeItem(Owner, Definition, provider);
		public override IconKind IconKind => Definition.GetIconKind();
	}

	public class FieldDefItem : ItemBase, ISupportAnalyze {
		public FieldDefItem(IAssemblyItem owner, FieldDefinition definition) {
			Owner = owner;
			Definition = definition;
		}
		public FieldDefinition Definition { get; }
		public override string Name => Owner.NameBuilder.Build(Definition, DisplayTextOptions.Name);
		public IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider) => new FieldAnalyzeItem(Owner, Definition, provider);
		public override IconKind IconKind => Definition.GetIconKind(Owner);
	}

	public class PropertyDefItem : ItemBase, ISupportAnalyze {
		public PropertyDefItem(IAssemblyItem owner, PropertyDefinition definition, TypeDefinition parentTypeDefinition) {
			Owner = owner;
			Definition = definition;
			ParentTypeDefinition = parentTypeDefinition;
		}
		public PropertyDefinition Definition { get; }
		public TypeDefinition ParentTypeDefinition { get; }
		public override string Name => Owner.NameBuilder.Build(Definition, DisplayTextOptions.Name);
		public IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider) => new PropertyAnalyzeItem(Owner, Definition, provider);
		public override IconKind IconKind => Definition.GetIconKind(Owner.Reader);
	}

	public class EventDefItem : ItemBase, ISupportAnalyze {
		public EventDefItem(IAssemblyItem owner, EventDefinition definition, TypeDefinition parentTypeDefinition) {
			Owner = owner;
			Definition = definition;
			ParentTypeDefinition = parentTypeDefinition;
		}
		public EventDefinition Definition { get; }
		public TypeDefinition ParentTypeDefinition { get; }
		public override string Name => Owner.NameBuilder.Build(Definition, DisplayTextOptions.Name);
		public IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider) => new EventAnalyzeItem(Owner, Definition, provider);
		public override IconKind IconKind => Definition.GetIconKind(Owner.Reader);
	}
}
