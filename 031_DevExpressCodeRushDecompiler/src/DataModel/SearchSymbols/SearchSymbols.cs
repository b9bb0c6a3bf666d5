using System.Reflection.Metadata;
using DevExpress.CodeRush.Decompiler.DataModel.Analyze;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Wpf.Filtering;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;

namespace DevExpress.CodeRush.Decompiler.DataModel.SearchSymbols {
    /// <summary>What a symbol search runs over in one assembly: the assembly and the matcher of the pattern.</summary>
    public class SymbolArgs {
        public IAssemblyItem Assembly { get; set; }
        public IStringMatcher Matcher { get; set; }
    }

    /// <summary>
    /// A type or member found by the symbol search: shown by its name (with where the pattern matched) and where it is
    /// declared; it navigates to its row in the assembly tree and gives its analyze row, as the tree's rows do.
    /// </summary>
    public abstract class SearchSymbolBase : IMetadataSearchSymbol {
        protected SearchSymbolBase(string name, SymbolArgs args, Matches matches) {
            DisplayName = name;
            TargetAssembly = args.Assembly;
            Matches = matches ?? Matches.Empty;
        }
        public string DisplayName { get; }
        public Matches Matches { get; }
        public IAssemblyItem TargetAssembly { get; }
        protected MetadataReader Reader => TargetAssembly.Reader;
        public abstract SymbolType SymbolType { get; }
        public abstract IconKind IconKind { get; }
        public abstract string Location { get; }
        protected abstract string NavName { get; }
        public string NavigationPath(INavigationPathBuilder builder) => NavigationPathBuilder.NavPath(TargetAssembly, NavName);
        public abstract IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider);
        protected string TypeName(TypeDefinitionHandle handle) => MetadataPathBuilder.NavName(Reader.GetTypeDefinition(handle), TargetAssembly);
        public override string ToString() => DisplayName;
    }

    public class TypeSearchSymbol : SearchSymbolBase {
        readonly TypeDefinitionHandle handle;
        public TypeSearchSymbol(string name, TypeDefinitionHandle handle, SymbolArgs args, Matches matches) : base(name, args, matches) {
            this.handle = handle;
        }
        TypeDefinition Definition => Reader.GetTypeDefinition(handle);
        public override SymbolType SymbolType => SymbolType.Type;
        public override IconKind IconKind => Definition.GetIconKind(TargetAssembly);
        /// <summary>A nested type is in its declaring type, another in its namespace.</summary>
        public override string Location {
            get {
                TypeDefinitionHandle declaring = Definition.GetDeclaringType();
                return declaring.IsNil ? Reader.GetString(Definition.Namespace) : TypeName(declaring);
            }
        }
        protected override string NavName => MetadataPathBuilder.NavName(Definition, TargetAssembly);
        public override IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider) => new TypeAnalyzeItem(TargetAssembly, Definition, provider);
    }

    public class MethodSearchSymbol : SearchSymbolBase {
        readonly MethodDefinitionHandle handle;
        public MethodSearchSymbol(string name, MethodDefinitionHandle handle, SymbolArgs args, Matches matches) : base(name, args, matches) {
            this.handle = handle;
        }
        MethodDefinition Definition => Reader.GetMethodDefinition(handle);
        public override SymbolType SymbolType => SymbolType.Method;
        public override IconKind IconKind => Definition.GetIconKind();
        public override string Location => TypeName(Definition.GetDeclaringType());
        protected override string NavName => Definition.NavName(TargetAssembly);
        public override IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider) => new MethodAnalyzeItem(TargetAssembly, Definition, provider);
    }

    public class FieldSearchSymbol : SearchSymbolBase {
        readonly FieldDefinitionHandle handle;
        public FieldSearchSymbol(string name, FieldDefinitionHandle handle, SymbolArgs args, Matches matches) : base(name, args, matches) {
            this.handle = handle;
        }
        FieldDefinition Definition => Reader.GetFieldDefinition(handle);
        public override SymbolType SymbolType => SymbolType.Field;
        public override IconKind IconKind => Definition.GetIconKind(TargetAssembly);
        public override string Location => TypeName(Definition.GetDeclaringType());
        protected override string NavName => Definition.NavName(TargetAssembly);
        public override IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider) => new FieldAnalyzeItem(TargetAssembly, Definition, provider);
    }

    public class PropertySearchSymbol : SearchSymbolBase {
        readonly PropertyDefinitionHandle handle;
        readonly TypeDefinitionHandle typeHandle;
        public PropertySearchSymbol(string name, PropertyDefinitionHandle handle, TypeDefinitionHandle typeHandle, SymbolArgs args, Matches matches) : base(name, args, matches) {
            this.handle = handle;
            this.typeHandle = typeHandle;
        }
        PropertyDefinition Definition => Reader.GetPropertyDefinition(handle);
        public override SymbolType SymbolType => SymbolType.Property;
        public override IconKind IconKind => Definition.GetIconKind(Reader);
        public override string Location => TypeName(typeHandle);
        protected override string NavName => Definition.NavName(TargetAssembly);
        public override IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider) => new PropertyAnalyzeItem(TargetAssembly, Definition, provider);
    }

    public class EventSearchSymbol : SearchSymbolBase {
        readonly EventDefinitionHandle handle;
        readonly TypeDefinitionHandle typeHandle;
        public EventSearchSymbol(string name, EventDefinitionHandle handle, TypeDefinitionHandle typeHandle, SymbolArgs args, Matches matches) : base(name, args, matches) {
            this.handle = handle;
            this.typeHandle = typeHandle;
        }
        EventDefinition Definition => Reader.GetEventDefinition(handle);
        public override SymbolType SymbolType => SymbolType.Event;
        public override IconKind IconKind => Definition.GetIconKind(Reader);
        public override string Location => TypeName(typeHandle);
        protected override string NavName => Definition.NavName(TargetAssembly);
        public override IMetadataTreeListRow GetAnalyzeItem(IMetadataScopeProvider provider) => new EventAnalyzeItem(TargetAssembly, Definition, provider);
    }

    public static class SearchSymbolsExt {
        /// <summary>The symbol of a metadata handle (a member's parent is its type); null for a handle of another kind.</summary>
        public static IMetadataSearchSymbol CreateSearchSymbol(IAssemblyItem assembly, Handle destination, Handle parent, SymbolArgs args) {
            MetadataReader reader = assembly.Reader;
            Matches all(string name) => new Matches(new[] { new System.Collections.Generic.KeyValuePair<int, int>(0, name.Length) });
            switch (destination.Kind) {
                case HandleKind.TypeDefinition: {
                    var handle = (TypeDefinitionHandle)destination;
                    string name = reader.GetString(reader.GetTypeDefinition(handle).Name);
                    return new TypeSearchSymbol(name, handle, args, all(name));
                }
                case HandleKind.MethodDefinition: {
                    var handle = (MethodDefinitionHandle)destination;
                    string name = reader.GetString(reader.GetMethodDefinition(handle).Name);
                    return new MethodSearchSymbol(name, handle, args, all(name));
                }
                case HandleKind.FieldDefinition: {
                    var handle = (FieldDefinitionHandle)destination;
                    string name = reader.GetString(reader.GetFieldDefinition(handle).Name);
                    return new FieldSearchSymbol(name, handle, args, all(name));
                }
                case HandleKind.PropertyDefinition: {
                    var handle = (PropertyDefinitionHandle)destination;
                    string name = reader.GetString(reader.GetPropertyDefinition(handle).Name);
                    return new PropertySearchSymbol(name, handle, (TypeDefinitionHandle)parent, args, all(name));
                }
                case HandleKind.EventDefinition: {
                    var handle = (EventDefinitionHandle)destination;
                    string name = reader.GetString(reader.GetEventDefinition(handle).Name);
                    return new EventSearchSymbol(name, handle, (TypeDefinitionHandle)parent, args, all(name));
                }
            }
            return null;
        }
    }
}
