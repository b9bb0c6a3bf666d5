using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.Mvvm.UI;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.Attributes;
using System.Threading;

using DevExpress.CodeRush.Decompiler.Options;
using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Decompiler.Syntax;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.DisplayText;

namespace DevExpress.CodeRush.Decompiler.ViewModel
{
    public abstract class ViewBuilderBase : IViewBuilder
    {
        protected abstract SyntaxBuilder CreateSyntaxBuilder(IAssemblyItem item, Context context);
        protected SyntaxBuilder CreateSyntaxBuilderWithOptions(IAssemblyItem item, Context context)
        {
            var result = CreateSyntaxBuilder(item, context);
            result.ErrorMessaging = Options.ErrorMessaging;
            result.ShowMembersWithBodyForType = Options.ShowMembersWithBodyForType;
            result.HideCompilerGeneratedCode = !Options.ShowCompilerGeneratedCode;
            result.WrapToParent = Options.WrapToParent;
            return result;
        }

        /// <summary>
        /// Lazily yields one attribute list per custom attribute, checking cancellation before
        /// each; an assembly that does not implement IHasAttributes gives an empty sequence.
        /// </summary>
        protected IEnumerable<SyntaxNode> EnumerateAssemblyAttributes(SyntaxBuilder builder, CancellationToken cancelationToken = default(CancellationToken))
        {
            var hasAttributes = builder.Assembly as IHasAttributes;
            if(hasAttributes == null)
                yield break;
            bool first = true;
            foreach(var item in hasAttributes.EnumerateCustomAttributes())
            {
                cancelationToken.ThrowIfCancellationRequested();
                if(first)
                {
                    first = false;
                    yield return builder.AssemblyAttributeList(item);
                }
                else
                {
                    yield return builder.AssemblyAttributeList(item);
                }
            }
        }
        /// <summary>
        /// Lazy, so cancellation is checked only as the caller enumerates; BuildNamespace forces it
        /// with ToArray.
        /// </summary>
        IEnumerable<SyntaxNode> EnumerateTypeDefinitions(SyntaxBuilder builder, IEnumerable<TypeDefinitionHandle> typeDefHandles, CancellationToken cancelationToken = default(CancellationToken))
        {
            foreach(var item in typeDefHandles)
            {
                cancelationToken.ThrowIfCancellationRequested();
                yield return builder.TypeDefinition(item);
            }
        }
        /// <summary>
        /// Maps a metadata handle to the builder call for its kind; properties and events also need
        /// their declaring type, so parentHandle must then be a TypeDefinitionHandle, and
        /// ExportedType or any kind not listed throws.
        /// </summary>
        SyntaxNode Build(Handle handle, Handle parentHandle, SyntaxBuilder builder, MetadataReader reader)
        {
            switch(handle.Kind)
            {
                case HandleKind.FieldDefinition:
                    return builder.BuildFieldDef(reader.GetFieldDefinition((FieldDefinitionHandle)handle));
                case HandleKind.MethodDefinition: 
                    {
                        var methodDefHandle = (MethodDefinitionHandle)handle;
                        return builder.BuildMethodDef(reader.GetMethodDefinition(methodDefHandle), methodDefHandle);
                    }
                case HandleKind.PropertyDefinition:
                    return builder.BuildPropertyDef(reader.GetPropertyDefinition((PropertyDefinitionHandle)handle), reader.GetTypeDefinition((TypeDefinitionHandle)parentHandle));
                case HandleKind.EventDefinition:
                    return builder.BuildEventDef(reader.GetEventDefinition((EventDefinitionHandle)handle), reader.GetTypeDefinition((TypeDefinitionHandle)parentHandle));
                case HandleKind.TypeDefinition:
                    {
                        var typeDefHandle = (TypeDefinitionHandle)handle;
                        return builder.BuildTypeDef(reader.GetTypeDefinition(typeDefHandle), typeDefHandle);
                    }
                case HandleKind.NamespaceDefinition:
                case (HandleKind)115:
                    return BuildNamespace(builder, reader.GetNamespaceDefinition((NamespaceDefinitionHandle)handle));
                case HandleKind.ExportedType:
                default:
                    throw new Exception();
            }
        }

        SyntaxNode BuildInternal(SyntaxBuilder builder, IAssemblyItem assembly, Stack<Handle> path, Context context)
        {
            // A null or empty path shows the assembly itself.
            if(assembly == null)
                return null;
            if(path == null || path.Count == 0)
                return BuildAssembly(builder);
            var reader = assembly.Reader;

            // Stack.ToArray returns top-first, so the first element is the target on top of the
            // stack and the next one its parent; e.g. a three-handle path yields the top two as
            // handle and parentHandle.
            var pathArray = path.ToArray();
            var handle = pathArray[0];
            var parentHandle = pathArray.Length > 1 ? pathArray[1] : default(Handle);

            // Assembly and assembly-reference targets are returned as built, without the
            // CompilationUnit wrap applied below.
            if(handle.Kind == HandleKind.AssemblyDefinition)
                return BuildAssembly(builder);
            else if(handle.Kind == HandleKind.AssemblyReference)
                return BuildAssemblyReference(builder, reader.GetAssemblyReference((AssemblyReferenceHandle)handle));

            var node = Build(handle, parentHandle, builder, reader);

            return builder.CompilationUnit(node);
        }
        /// <summary>
        /// Dispatches on the row's concrete type, checked in this order; a row of any other type
        /// yields null.
        /// </summary>
        SyntaxNode BuildNode(SyntaxBuilder builder, IMetadataTreeListRow item)
        {
            if(item is NamespaceItem)
                return BuildNamespace(builder, ((NamespaceItem)item).Definition);
            else if(item is FieldDefItem)
                return builder.BuildFieldDef(((FieldDefItem)item).Definition);
            else if(item is MethodDefItem)
                return builder.BuildMethodDef(((MethodDefItem)item).Definition, ((MethodDefItem)item).Handle);
            else if(item is PropertyDefItem)
                return builder.BuildPropertyDef(((PropertyDefItem)item).Definition, ((PropertyDefItem)item).ParentTypeDefinition);
            else if(item is EventDefItem)
                return builder.BuildEventDef(((EventDefItem)item).Definition, ((EventDefItem)item).ParentTypeDefinition);
            else if(item is TypeDefItem)
                return builder.BuildTypeDef(((TypeDefItem)item).Definition, ((TypeDefItem)item).Handle);
            return null;
        }
        SyntaxNode BuildInternal(SyntaxBuilder builder, IMetadataTreeListRow item, Context context = null)
        {
            if(item == null)
                return null;
            // These row kinds produce no content, so Build returns null for them;
            // AssemblyReferenceItem is exempted first so it reaches its own branch below.
            if(item is ISupportMetadataNavigation && !(item is AssemblyReferenceItem))
                return null;
            if(item is TypeCollectorItemBase)
                return null;
            if(item is ExportedTypesItem)
                return null;
            if(item is AssemblyRefsCollectionItem)
                return null;
            if(item is IAssemblyItem)
                return BuildAssembly(builder);
            else if(item is AssemblyReferenceItem)
                return BuildAssemblyReference(builder, ((AssemblyReferenceItem)item).Definition);
            var node = BuildNode(builder, item);
            if(node == null)
                return null;
            return builder.CompilationUnit(node);
        }
        public ViewBuilderBase(IOptionProvider optionProvider)
        {
            OptionProvider = optionProvider;
        }
        public IOptionProvider OptionProvider { get; private set; }
        public IViewOptions Options { get { return OptionProvider.Options; } }

        /// <summary>
        /// Returns null for rows that are not metadata rows or render nothing; otherwise the
        /// returned object is the builder, holding the finished tree.
        /// </summary>
        public object Build(ITreeListRow tlItem, Context context = null)
        {
            var item = tlItem as IMetadataTreeListRow;

            if(item == null)
                return null;
            var builder = CreateSyntaxBuilderWithOptions(item.Owner, context);

            try
            {
                var node = BuildInternal(builder, item, context);
                if(node == null)
                    return null;
                // The header comment is added before the tree is registered, so the registered
                // tree includes it; EndBuild runs only after a successful build.
                node = builder.AddHeaderCommentIfNeed(node, null, Options);
                builder.AddSyntaxTree(node.SyntaxTree);
                builder.EndBuild();
                return builder;
            }
            catch(Exception ex)
            {
                // With NotSupported messaging the error is replaced by the builder's not-supported
                // node, returned without EndBuild; any other setting throws a new exception with
                // the same message wrapping the original.
                if(Options.ErrorMessaging == ErrorMessaging.NotSupported)
                {
                    var node = builder.GetNotSupportedNode();
                    builder.AddSyntaxTree(node.SyntaxTree);
                    return builder;
                }
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Same flow as the row overload, but BuildInternal picks the content from the handle path;
        /// a null assembly yields null.
        /// </summary>
        public object Build(IAssemblyItem assembly, Stack<Handle> path, Context context = null)
        {
            var builder = CreateSyntaxBuilderWithOptions(assembly, context);
            try
            {
                var node = BuildInternal(builder, assembly, path, context);
                if(node == null)
                    return null;
                node = builder.AddHeaderCommentIfNeed(node, null, Options);
                builder.AddSyntaxTree(node.SyntaxTree);
                builder.EndBuild();
                return builder;
            }
            catch(Exception ex)
            {
                if(Options.ErrorMessaging == ErrorMessaging.NotSupported)
                {
                    var node = builder.GetNotSupportedNode();
                    builder.AddSyntaxTree(node.SyntaxTree);
                    return builder;
                }
                throw new Exception(ex.Message, ex);
            }
        }


        /// <summary>
        /// Renders each type definition of the namespace, forcing the lazy sequence so all types
        /// are built before Namespace is called.
        /// </summary>
        public SyntaxNode BuildNamespace(SyntaxBuilder builder, NamespaceDefinition nsDef)
        {
            var list = EnumerateTypeDefinitions(builder, nsDef.TypeDefinitions);
            return builder.Namespace(nsDef, list.ToArray());
        }
        public abstract string Name { get; }

        /// <summary>
        /// A compilation unit holding only the assembly attributes, annotated with the full name,
        /// the file path, an empty entry and an architecture line from string.Format; that last
        /// entry is null when the architecture is None.
        /// </summary>
        public SyntaxNode BuildAssembly(SyntaxBuilder builder)
        {
            var attributes = new List<SyntaxNode>(EnumerateAssemblyAttributes(builder));
            var a = builder.Assembly;
            var arch = a.GetArchitecture();
            return builder.AddComments(builder.CompilationUnit(attributes, true),
                a.FullName,
                a.FilePath,
                string.Empty,
                arch == AssemblyArchitecture.None ? null : string.Format("Architecture : {0}", arch)
            );
        }

        /// <summary>
        /// An empty compilation unit whose only content is a comment with the reference's full
        /// assembly-reference name.
        /// </summary>
        public SyntaxNode BuildAssemblyReference(SyntaxBuilder builder, AssemblyReference definition)
        {
            var members = new List<SyntaxNode>();
            return builder.AddComments(builder.CompilationUnit(members, false),
                builder.NameBuilder.Build(definition, DisplayTextOptions.FullNameAssemblyRef)
            );
        }
    }
}
