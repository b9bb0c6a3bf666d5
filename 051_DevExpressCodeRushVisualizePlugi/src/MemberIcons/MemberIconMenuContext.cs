/*
 * Gathers what a member icon context menu needs about the clicked declaration: the Roslyn
 * document, semantic model, root, node and symbol, plus editor state that the factory fills in. It
 * serves the menu through IMenuContext and hands out the document as
 * ICodeAnalysisDocumentProvider. It forwards the IChangeAccessibilityContext members to
 * AccessibilityContext, which the factory assigns after construction; until then those members
 * return null. A string-keyed bag lets menu items store values on it.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Accessibilities;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Accessibilities;
using DevExpress.CodeRush.Foundation.ContextMenu;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons
{
	public class MemberIconMenuContext : IMenuContext, ICodeAnalysisDocumentProvider, IChangeAccessibilityContext
	{
		CancellationTokenSource tokenSource;
		IProject project;

		public MemberIconMenuContext(
			Document document,
			SyntaxNodeFacts syntaxNodeFacts,
			SemanticModel model,
			SyntaxNode root,
			SyntaxNode node,
			ISymbol symbol)
		{
			this.Document = document;
			this.SyntaxNodeFacts = syntaxNodeFacts;
			this.Model = model;
			this.Root = root;
			this.SelectedNode = node;
			this.SelectedSymbol = symbol;
			// Each context owns its own source, and CancellationToken always reports this source's
			// token.
			this.tokenSource = new CancellationTokenSource();
		}

		Dictionary<string, object> values = new Dictionary<string, object>();

		public T Get<T>(string key)
		{
			object v;
			// Returns default when the key is missing or holds another type. After Set("n", 5),
			// Get<string>("n") is null and Get<int>("n") is 5.
			return values.TryGetValue(key, out v) && v is T ? (T)v : default(T);
		}

		public Document GetDocument()
		{
			return this.Document;
		}

		public SyntaxNodeFacts GetSyntaxNodeFacts()
		{
			return this.SyntaxNodeFacts;
		}

		public void Set(string key, object value)
		{
			values[key] = value;
		}

		public void TryApplyChanges(Solution solution)
		{
			// A null solution is ignored; any other solution is passed to CodeActionHandler.Apply
			// under the label "MemberIconMenu".
			if(solution == null) {
				return;
			}
			CodeActionHandler.Apply(solution, "MemberIconMenu", true, default(CancellationToken));
		}


		#region IMenuContext Members
		public ITextDocument ActiveDocument { get; set; }
		public string ActiveLanguage { get; set; }
		public ITextView ActiveTextView { get; set; }
		public IWindow ActiveWindow { get; set; }
		public ITextDocument[] AllDocuments { get; set; }
		public CancellationToken CancellationToken
		{
			get
			{
				return this.tokenSource.Token;
			}
			set
			{
			}
		}
		public Document Document { get; }
		public SyntaxNodeFacts SyntaxNodeFacts { get; }
		public ContextMenuType MenuType => ContextMenuType.MemberIconContextMenu;
		public SemanticModel Model { get; }
		public SyntaxNode SelectedNode { get; }
		public ISymbol SelectedSymbol { get; }
		public TextSpan SelectionSpan { get; set; }
		public CancellationTokenSource TokenSource => this.tokenSource;
		/// <summary>
		/// Any link in the chain may be null, and a null anywhere makes the result null.
		/// </summary>
		public Workspace Workspace => this.Document?.Project?.Solution?.Workspace;
		public SyntaxNode Root { get; }
		public SyntaxNode ActiveNode => this.SelectedNode;
		public TextSpan TextSpan => this.SelectionSpan;
		#endregion

		#region IChangeAccessibilityContext Members
		public IChangeAccessibilityContext AccessibilityContext { get; set; }
		public Solution Solution => this.AccessibilityContext?.Solution;
		public SyntaxNode DeclarationNode => this.AccessibilityContext?.DeclarationNode;
		public ISymbol Symbol => this.AccessibilityContext?.Symbol;
		public VirtualSymbol VirtualSymbol => this.AccessibilityContext?.VirtualSymbol;
		public SupportedAccessibilityInfo AccessibilityInfo
		{
			get
			{
				return this.AccessibilityContext?.AccessibilityInfo;
			}
			set
			{
				// With no accessibility context the assigned value is dropped.
				if(AccessibilityContext == null)
					return;
				this.AccessibilityContext.AccessibilityInfo = value;
			}
		}
		#endregion

		public IProject Project
		{
			get
			{
				// With no active document this returns null without caching. Otherwise the first
				// non-null project is kept for later calls, and a null result from GetProject is
				// tried again on the next call.
				if(ActiveDocument == null)
					return null;
				if(project == null)
					project = ActiveDocument.GetProject();
				return project;
			}
		}

		public IReadOnlyList<Document> GetRelatedDocuments()
		{
			return new Document[0];
		}
	}
}
