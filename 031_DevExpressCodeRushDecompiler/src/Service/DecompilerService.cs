using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.UI;
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Metadata;
using DevExpress.CodeAnalysis.VisualBasic;
using DevExpress.CodeRush.Decompiler.Options;
using DevExpress.CodeRush.Decompiler.Syntax;
using DevExpress.CodeRush.Decompiler.ViewModel;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Metadata.Resolving;
using DevExpress.CodeRush.Platform.Logging;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Wpf.ViewModel;
using DevExpress.CodeRush.Wpf.Win.Watermark;
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors.Helpers;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Host;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using System;
using System.Composition;
using System.Linq;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Services;
using DevExpress.CodeAnalysis.XmlDocumentation;
using Microsoft.CodeAnalysis.CSharp;
using DevExpress.CodeRush.Wpf.Services;

namespace DevExpress.CodeRush.Decompiler.Service {
    [Export(typeof(IDecompileServices)), Shared]
    public class DecompilerService : IDecompileServices {
        [Import]
        IWorkspaceServices WorkspaceService { get; set; }
        [Import]
        public IActiveContextServices ActiveContextService { get; set; }
        [Import]
        public IXmlDocumentationService XmlDocumentationService { get; set; }

        /// <summary>
        /// Null until first use and again after Cleanup.
        /// </summary>
        IDecompilerViewModel model;
        public DecompilerService() {
        }
        IDecompilerViewModel CreateModel() {
            return new DecompilerViewModel(null, false);
        }
        /// <summary>
        /// Builds the view model on first access, so a call after Cleanup gets a fresh one.
        /// </summary>
        public IDecompilerViewModel Model {
            get { return model ?? (model = CreateModel()); }
        }

        /// <summary>
        /// Reading this creates the model if it does not exist yet.
        /// </summary>
        public IAssemblyResolver Resolver {
            get { return Model.Resolver; }
        }

        /// <summary>
        /// A new format is built on each call. Parameters show only ref/out and type, and special
        /// types use keywords: a method M(int, ref string) in class N.C renders as N.C.M(int, ref
        /// string).
        /// </summary>
        public Microsoft.CodeAnalysis.SymbolDisplayFormat DisplayFormat {
            get {
                return new Microsoft.CodeAnalysis.SymbolDisplayFormat(
                    SymbolDisplayGlobalNamespaceStyle.Omitted,
                    SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces,
                    SymbolDisplayGenericsOptions.IncludeTypeParameters,
                    SymbolDisplayMemberOptions.IncludeParameters | SymbolDisplayMemberOptions.IncludeContainingType,
                    SymbolDisplayDelegateStyle.NameOnly,
                    SymbolDisplayExtensionMethodStyle.StaticMethod,
                    SymbolDisplayParameterOptions.IncludeParamsRefOut | SymbolDisplayParameterOptions.IncludeType,
                    SymbolDisplayPropertyStyle.NameOnly,
                    SymbolDisplayLocalOptions.None,
                    SymbolDisplayKindOptions.None,
                    SymbolDisplayMiscellaneousOptions.UseSpecialTypes);
            }
        }

        /// <summary>
        /// Uses the active project, or failing that the active document's project, and blocks on
        /// its compilation. Returns null when there is no project or no matching metadata
        /// reference.
        /// </summary>
        string TryResolveFilePathForActiveProject(IAssemblySymbol assemly) {
            Project project = ActiveContextService?.GetActiveProject() ?? ActiveContextService?.GetActiveDocument()?.Project;
            Compilation compilation = project?.GetCompilationAsync().WaitForResult();
            return compilation?.GetMetadataReference(assemly)?.Display;
        }

        public SyntaxTree Decompile(ISymbol symbol, string language, DecompileOptions options, out TextSpan span, string assemblyFilePath = null) {
            ISymbol searchSymbol = symbol;
            if (options.HasFlag(DecompileOptions.WrapToNamespace))
                while (!(searchSymbol.ContainingSymbol is INamespaceSymbol))
                    searchSymbol = searchSymbol.ContainingSymbol;
            var originalSymbol = searchSymbol.OriginalDefinition;
            // OriginalDefinition maps a constructed generic to its definition, and the signature
            // suffix tells overloads apart.
            var fullName = $"{originalSymbol.GetMetadataFullName()}{MemberSignatureBuilder.GetSignature(originalSymbol, DisplayFormat)}";
            var displayString = originalSymbol.ToDisplayString(DisplayFormat);
            // An explicit path wins, then the active project's reference; if both are empty, the
            // resolver looks the assembly up by display name.
            if (string.IsNullOrEmpty(assemblyFilePath))
                assemblyFilePath = TryResolveFilePathForActiveProject(symbol.ContainingAssembly);
            var assembly = string.IsNullOrEmpty(assemblyFilePath) ? Resolver.Resolve(string.Empty, $"{symbol.ContainingAssembly.ToDisplayString()}") : new AssemblyItem(Resolver, assemblyFilePath);
            var resolvedAssemblyInfo = new AssemblyInfo(assembly);
            // A referenced assembly is resolved again through its info; any other assembly is
            // added to the resolver's scope.
            if (resolvedAssemblyInfo.IsReferencedAssembly())
                assembly = Resolver.Resolve(string.Empty, resolvedAssemblyInfo);
            else
                Resolver.AddToScope(resolvedAssemblyInfo);
            var path = new MetadataPathBuilder(assembly) { MemberDisplayOptions = DisplayTextOptions.MemberDisplayOptions };
            var viewBuilder = Model.GetViewBuilder(language);
            // Compiler-generated code is always hidden here. Either HideParents or WrapToNamespace
            // turns on WrapToParent.
            viewBuilder.Options.ShowCompilerGeneratedCode = false;
            viewBuilder.Options.WrapToParent = options.HasFlag(DecompileOptions.HideParents) || options.HasFlag(DecompileOptions.WrapToNamespace);
            viewBuilder.Options.ShowMembersWithBodyForType = options.HasFlag(DecompileOptions.ShowBodyForType);
            viewBuilder.Options.ShowAssemblyInfo = options.HasFlag(DecompileOptions.ShowAssemblyInfo);
            viewBuilder.Options.ShowMemberFullName = options.HasFlag(DecompileOptions.ShowMemberFullName);
            viewBuilder.Options.ShowDecompiledByCodeRush = options.HasFlag(DecompileOptions.ShowDecompilationInfo);
            var nodes = path.BuildPath(fullName);
            // Falls back to the display string when the metadata name yields no path nodes.
            if (nodes.Count == 0)
                nodes = path.BuildPath(displayString);
            var data = viewBuilder.Build(assembly, nodes, new Context(WorkspaceService?.GetActiveWorkspace(), null) { XmlDocumentationService = XmlDocumentationService }) as ISyntaxData;
            // The tree was built for the outer type, so the path is rebuilt for the requested
            // symbol itself to locate it within that tree.
            if (options.HasFlag(DecompileOptions.WrapToNamespace)) {
                originalSymbol = symbol.OriginalDefinition;
                fullName = $"{originalSymbol.GetMetadataFullName()}{MemberSignatureBuilder.GetSignature(originalSymbol, DisplayFormat)}";
                nodes = path.BuildPath(fullName);
            }
            Handle destination = path.GetDestination();
            // Annotations are matched against this declaration name or the display string,
            // whichever the view builder recorded.
            fullName = MetadataPathBuilder.DeclarationName(destination, assembly);
            displayString = originalSymbol.ToDisplayString(DisplayFormat);
            var spanNodeOrToken = data.Tree.GetRoot().DescendantNodesAndTokens().FirstOrDefault(d => d.GetAnnotations("DeclarationName").Any(annotation => annotation.Data == fullName || annotation.Data == displayString));
            // No matching node yields an empty span at position 0 instead of failing.
            span = spanNodeOrToken == (SyntaxNode)null ? TextSpan.FromBounds(0, 0) : spanNodeOrToken.Span;
            return data.Tree;
        }

        public SyntaxTree Decompile(ISymbol symbol, out TextSpan span, string assemblyFilePath = null) {
            // Uses the active Roslyn language; the language overload then supplies ShowBodyForType
            // as the options.
            return Decompile(symbol, ActiveContextService.GetActiveRoslynLanguage(), out span, assemblyFilePath);
        }

        public SyntaxTree Decompile(ISymbol symbol, DecompileOptions options, out TextSpan span, string assemblyFilePath = null) {
            return Decompile(symbol, ActiveContextService.GetActiveRoslynLanguage(), options, out span, assemblyFilePath);
        }

        public SyntaxTree Decompile(ISymbol symbol, string language, out TextSpan span, string assemblyFilePath = null) {
            // ShowBodyForType alone is the default option set, so no wrapping, assembly info or
            // full names.
            return Decompile(symbol, language, DecompileOptions.ShowBodyForType, out span, assemblyFilePath);
        }

        public void Cleanup() {
            // Clears the field so the next Model access creates a new view model.
            model?.Cleanup();
            model = null;
        }
    }
}
