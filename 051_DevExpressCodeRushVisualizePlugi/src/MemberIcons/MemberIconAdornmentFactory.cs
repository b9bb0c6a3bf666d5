/*
 * Builds the adornment models for member icons and answers clicks on them by opening a context
 * menu. A click reaches OnClick, which finds the opened text document by path and gets its code
 * analysis document, semantic model and syntax root. It then finds the declaration node at the
 * model's member location and its declared symbol, and wraps them in a MemberIconMenuContext with
 * the active document, view and accessibility data. Any lookup that comes back empty ends the
 * chain with null, and no menu is shown. The imported services are filled in by composition.
 */
using System;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Foundation.ContextMenu;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Wpf;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.CodeRush.Foundation.Accessibilities;

namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons
{
	[Export(typeof(IMemberIconAdornmentFactory))]
	sealed class MemberIconAdornmentFactory : IMemberIconAdornmentFactory, IMemberIconClickListener
	{
		async Task<MemberIconMenuContext> GetMenuContext(TextSpanDocumentAdornment adornment, string filePath)
		{
			var documents = DocumentServices.GetAllOpenedDocuments().ToArray();
			// Paths are compared ignoring case, so "C:\Src\A.cs" matches "c:\src\a.cs", and the
			// first match wins.
			var textDocument = documents.FirstOrDefault(d => string.Compare(d.FilePath, filePath, true) == 0);
			if(textDocument == null)
				return null;
			var doc = textDocument.GetCodeAnalysisDocument();
			if(doc == null)
				return null;
			var semantic = await doc.GetSemanticModelAsync(default(CancellationToken)).ConfigureAwait(false);
			if(semantic == null)
				return null;
			var root = await doc.GetSyntaxRootAsync(default(CancellationToken)).ConfigureAwait(false);
			if(root == null)
				return null;
			var model = adornment.Model as MemberIconAdornmentModel;
			// A one-character span at the member location. FindNode returns the smallest node
			// whose span covers it and throws if the position lies outside the tree; that
			// exception is logged and treated as no node.
			var selectionSpan = new TextSpan(model.MemberLocation, 1);
			SyntaxNode node = null;
			try {
				node = root.FindNode(selectionSpan);
			} catch(Exception ex) {
				Log.SendException(ex);
			}
			if(node == null)
				return null;
			// Yields null when the found node is not a declaration, so a click that resolves to
			// anything else opens no menu.
			var symbol = semantic.GetDeclaredSymbol(node);
			if(symbol == null)
				return null;
			var syntaxNodeFacts = LanguageFeatures.GetFeature<SyntaxNodeFacts>(root.Language);
			var result = await this.GetMenuContext(selectionSpan, doc, syntaxNodeFacts, semantic, root, node, symbol).ConfigureAwait(false);
			// The snapshot of opened documents taken at the start is passed on with the context.
			result.AllDocuments = documents;
			return result;
		}

		MemberIconAdornmentModel IMemberIconAdornmentFactory.GetModel(string fileName, TextSpan span, ImageSource image, int memberLocation)
		{
			return new MemberIconAdornmentModel(image, memberLocation, fileName, this);
		}

		internal async Task<MemberIconMenuContext> GetMenuContext(
			TextSpan selectionSpan, 
			Document doc, 
			SyntaxNodeFacts syntaxNodeFacts,
			SemanticModel semantic,
			SyntaxNode root, 
			SyntaxNode node, 
			ISymbol symbol)
		{
			var context = new MemberIconMenuContext(doc, syntaxNodeFacts, semantic, root, node, symbol) {
				ActiveDocument = DocumentServices.ActiveTextDocument,
				SelectionSpan = selectionSpan,
				ActiveLanguage = semantic.Language,
				ActiveTextView = this.ActiveContextServices.GetActiveTextView()
			};
			// Runs after the object initializer, so the context's own document, node, symbol and
			// token are the ones passed in.
			context.AccessibilityContext = await AccessibilityService.CanChangeAccessibility(context.Document, context.SelectedNode, context.SelectedSymbol, context.CancellationToken).ConfigureAwait(false);
			return context;
		}

		[Import]
        public IActiveContextServices ActiveContextServices { get; set; }

		[Import]
		public IAccessibilityService AccessibilityService { get; set; }

		[Import]
		public IContextMenuManager ContextMenuManager { get; set; }

		[Import]
		public ITextDocumentServices DocumentServices { get; set; }

		[Import]
		public IGlyphService GlyphService { get; set; }

		[Import]
		public ILanguageFeatures LanguageFeatures { get; set; }


		public async void OnClick(Control visual, TextSpanDocumentAdornment adornment, string filePath)
		{
			if(adornment == null || adornment.Binding == null || string.IsNullOrEmpty(filePath))
				return;
			// ConfigureAwait(true) resumes on the context the click came from, so Show runs there
			// with the WPF control.
			var menuContext = await GetMenuContext(adornment, filePath).ConfigureAwait(true);
			if(menuContext == null)
				return;
			ContextMenuManager.Show(menuContext, visual);
		}
	}
}
