/*
 * Provides the shared pointer lookups for hyperlink providers and the arguments of a metadata
 * navigation request. LinkProviderBase resolves the node, symbol info and declared symbol at the
 * pointer from the model's content, storing each in the hyperlink context under a fixed key so
 * repeated calls with that context reuse it. Syntax data and root are cached until the model
 * raises PropertyChanged. MetadataNavigationCommandArgs holds the target assembly, metadata path
 * and the row path built from loaded assemblies, and TryResolveExportedTypeIfNeed retries both
 * against the assembly an exported type leads to.
 */
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeRush.Decompiler.Syntax;
using DevExpress.Xpf.CodeView.HyperLinks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using System.Collections;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Metadata.DisplayText;
using DevExpress.CodeRush.Metadata;
using NavigationPathBuilder = DevExpress.CodeRush.Decompiler.DataModel.NavigationPathBuilder;

namespace DevExpress.CodeRush.Decompiler.ViewModel.Navigation
{
    public abstract class LinkProviderBase : IHyperLinkProvider
    {
        /// <summary>
        /// Keys under which the per-request results are stored in the hyperlink context.
        /// </summary>
        const string ActiveNode = "ActiveNode";
        const string SymbolInfo = "SymbolInfo";
        const string DeclaredSymbol = "DeclaredSymbol";
        ISyntaxData syntaxData;
        SyntaxNode root;

        public abstract IHyperLink GetLink(IHyperLinkProviderContext context);
        public LinkProviderBase(ICodeViewModel codeViewModel)
        {
            Model = codeViewModel;
            // A property change may replace the model's content, so both caches are dropped and
            // refilled lazily on next access.
            Model.PropertyChanged += (s, e) =>
            {
                syntaxData = null;
                root = null;
            };
        }
        public ICodeViewModel Model { get; private set; }
        public ISyntaxData SyntaxData { get { return syntaxData ?? (syntaxData = Model.Content as ISyntaxData); } }
        public SyntaxBuilder SyntaxBuilder { get { return SyntaxData as SyntaxBuilder; } }

        public SyntaxNode GetRoot(CancellationToken cancellationToken)
        {
            // Null when the content is not syntax data or has no tree; a null is not kept, so
            // later calls try again.
            return root ?? (root = SyntaxData?.Tree?.GetRoot(cancellationToken));
        }
        public SyntaxNode GetActiveNode(IHyperLinkProviderContext context)
        {
            object value;
            // A stored null counts as missing and the lookup is redone; FindNode gets an empty
            // span at the position with getInnermostNodeForTie true, so the innermost node sharing
            // that position wins.
            if(!context.TryGetPropertyValue(ActiveNode, out value) || value == null)
            {
                value = GetRoot(context.CancellationToken)?.FindNode(new TextSpan(context.Position, 0), false, true);
                context.SetPropertyValue(ActiveNode, value);
            }
            return (SyntaxNode)value;
        }
        public SymbolInfo GetActiveSymbolInfo(IHyperLinkProviderContext context)
        {
            object value;
            if(!context.TryGetPropertyValue(SymbolInfo, out value) || value == null)
            {
                var node = GetActiveNode(context);
                value = SyntaxData.SemanticModel.GetSymbolInfo(node, context.CancellationToken);
                context.SetPropertyValue(SymbolInfo, value);
            }
            // SymbolInfo is a struct, so once stored it is never null and is computed only once
            // per context.
            return (Microsoft.CodeAnalysis.SymbolInfo)value;
        }
        public ISymbol GetActiveDeclaredSymbol(IHyperLinkProviderContext context)
        {
            object value;
            if(!context.TryGetPropertyValue(DeclaredSymbol, out value) || value == null)
            {
                var node = GetActiveNode(context);
                // Null when the node declares nothing, such as an identifier inside a method body;
                // that null is stored but recomputed on the next call.
                value = SyntaxData.SemanticModel.GetDeclaredSymbol(node, context.CancellationToken);
                context.SetPropertyValue(DeclaredSymbol, value);
            }
            return (ISymbol)value;
        }
    }
    public class MetadataNavigationCommandArgs : NavigationCommandArgs
    {
        public string InitialDirectory { get; private set; }
        public Loader.AssemblyLoader AssemblyLoader { get; private set; }
        public IAssemblyItem TargetAssembly { get; private set; }
        public string MetadataPath { get; private set; }
        public string TargetAssemblyFullName { get; private set; }
        public ICodeViewModel ActiveCodeView { get; set; }
        public bool SaveToHistory { get; set; }
        /// <summary>The rows that lead to MetadataPath, its destination on top (SetPath builds it).</summary>
        public Stack<ITreeListRow> Path { get; private set; } = new Stack<ITreeListRow>();

        /// <summary>
        /// Falls back to a MetadataLink from the target assembly name and metadata path when no
        /// node was given, as with the loader-based constructors.
        /// </summary>
        public override ISupportNavigation Node { get {
                return base.Node ?? new MetadataLink(TargetAssemblyFullName, MetadataPath);
            }
        }
        public MetadataNavigationCommandArgs(Loader.AssemblyLoader loader, string initialDir, INavigationViewModel model) : this((ISupportNavigation)null, loader, model)
        {
            InitialDirectory = initialDir;
        }
        public MetadataNavigationCommandArgs(Loader.AssemblyLoader loader, IAssemblyItem initialAssembly, INavigationViewModel model) :
            this((ISupportNavigation)null, loader, model)
        {
            InitialDirectory = initialAssembly.GetDirectory();
        }
        public MetadataNavigationCommandArgs(ISupportNavigation node, Loader.AssemblyLoader loader, INavigationViewModel model) : base(node, model, false)
        {
            AssemblyLoader = loader;
            SaveToHistory = true;
        }
        /// <summary>
        /// Also loads the assembly into the loader, so its rows are among those SetPath searches.
        /// </summary>
        public void SetTargetAssembly(IAssemblyItem targetAssembly)
        {
            TargetAssembly = targetAssembly;
            TargetAssemblyFullName = targetAssembly.FullName;
            InitialDirectory = TargetAssembly.GetDirectory();
            AssemblyLoader.Load(targetAssembly);
        }
        public void SetTargetAssembly(string targetAssembly)
        {
            TargetAssemblyFullName = targetAssembly;
            TargetAssembly = AssemblyLoader.Resolve(InitialDirectory, targetAssembly);
        }
        public void SetPath(string metadataPath)
        {
            // An empty path clears Path but leaves the previous MetadataPath unchanged.
            if(string.IsNullOrEmpty(metadataPath))
            {
                Path = new Stack<ITreeListRow>();
                return;
            }
            MetadataPath = metadataPath;
            var b = new NavigationPathBuilder();
            // Rows come only from assemblies the loader has loaded; an empty result is what
            // TryResolveExportedTypeIfNeed treats as unresolved.
            Path = b.BuildPath(metadataPath, AssemblyLoader.LoadedAssemblies.Cast<ITreeListRow>());
        }
        public void TryResolveExportedTypeIfNeed()
        {
            // Runs only when a path was requested but no rows were found for it; throws when no
            // target assembly has been set.
            if(Path.Count != 0 || string.IsNullOrEmpty(MetadataPath))
                return;
            if(TargetAssembly == null)
                throw new Exception();
            var newTarget = AssemblyLoader.ResolveTargetAssemblyForExportedMetadata(TargetAssembly, MetadataPath);
            // When the path begins with the old assembly's full name, that name is swapped for the
            // defining assembly's full name; other paths are kept as they are.
            if(TargetAssembly.FullName != newTarget.FullName)
                if(MetadataPath.StartsWith(TargetAssembly.FullName))
                    MetadataPath = MetadataPath.Replace(TargetAssembly.FullName, newTarget.FullName);
            // The new target is loaded before Path is rebuilt, because SetPath searches only
            // loaded assemblies.
            SetTargetAssembly(newTarget);
            SetPath(MetadataPath);
        }
    }
    public class MetadataLink : ISupportNavigation
    {
        string assembly;
        string path;
        public MetadataLink(string assembly, string path)
        {
            this.assembly = assembly;
            this.path = path;
        }
        public string NavigationPath(INavigationPathBuilder builder)
        {
            // The builder argument is ignored; the static NavPath combines the stored assembly
            // name and path.
            return NavigationPathBuilder.NavPath(assembly, path);
        }
    }
}
