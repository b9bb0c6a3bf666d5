/*
 * Answers questions about the editor's current state: which document, view, buffer, project,
 * language, selection, syntax node, token or symbol is active. It gets the active Visual Studio
 * document and view from the imported IVsServices and turns them into CodeRush text editor
 * wrappers or Roslyn documents. Each call reads the live editor state again and returns null,
 * empty or false when nothing suitable is open. All GetActiveNode overloads end in one private
 * async worker, and symbol lookup falls back from Roslyn to a language feature chosen by file
 * path. Warning 612, for use of members marked obsolete, is disabled for the file.
 */
#pragma warning disable 612

namespace DevExpress.CodeRush.VisualStudio.Services
{
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using DevExpress.CodeAnalysis;
    using DevExpress.CodeAnalysis.Workspaces;
    using DevExpress.CodeRush.Platform;
    using DevExpress.CodeRush.VisualStudio.TextEditor;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.Text;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.Text.Editor;
    using Microsoft.VisualStudio.TextManager.Interop;
    using TextEditor = DevExpress.CodeRush.TextEditor;
    using Platform = DevExpress.CodeRush.Platform;
    using TextSpan = Microsoft.CodeAnalysis.Text.TextSpan;

    /// <summary>
    /// Exported under IActiveContextServices, with its collaborators filled in by property imports,
    /// so its members depend on composition having set those properties.
    /// </summary>
    [Export(typeof(IActiveContextServices))]
    class VSActiveContextServices : IActiveContextServices
    {
        [Import]
        public ISolutionServices SolutionServices { get; set; }

        [Import]
        public TextEditor.ITextDocumentServices DocumentServices { get; set; }

        [Import]
        public IVsServices VsServices { get; set; }

        [Import]
        IWorkspaceServices Workspaces { get; set; }

        [Import]
        ILanguageFeatures LanguageFeatures { get; set; }

        /// <summary>
        /// A null result is how callers such as GetActiveDocument and GetActiveProject learn that
        /// the editor document has no Roslyn counterpart.
        /// </summary>
        Document GetCodeAnalysisDocument(ITextDocument textDocument)
        {
            return VsServices.GetCodeAnalysisDocument(textDocument);
        }

        ITextDocument GetActiveVisualStudioTextDocument()
        {
            return VsServices.GetActiveTextDocument();
        }

        ITextBuffer GetActiveVisualStudioTextBuffer()
        {
            ITextDocument visualStudioTextDocument = GetActiveVisualStudioTextDocument();
            // Null when no text document is active.
            return visualStudioTextDocument?.TextBuffer;
        }

        IWpfTextView GetActiveWpfTextView()
        {
            return VsServices.GetActiveWpfTextView();
        }

        IWpfTextView GetWpfTextView(IVsTextView activeVsTextView)
        {
            return VsServices.GetWpfTextView(activeVsTextView);
        }

        /// <summary>
        /// Normalises language names so later comparisons work, e.g. "CSharp" becomes "C#", which
        /// GetActiveRoslynLanguage accepts. Any other name, including null, passes through
        /// unchanged.
        /// </summary>
        string CorrectLanguageName(string language)
        {
            switch(language)
            {
                case "CSharp": return "C#";
                case "Basic": return "Visual Basic";
                case "HTMLX": return "HTML";
                default: return language;
            }
        }

        /// <summary>
        /// Finds the symbol at the selection start by one of two routes. A Roslyn document with a
        /// semantic model uses SymbolFinder. Any other case uses a language-specific
        /// SymbolFinderFeature chosen from the file's path.
        /// </summary>
        ISymbol GetActiveSymbol()
        {
            Document codeAnalysisDocument = GetActiveDocument();
            TextEditor.ITextView activeView = GetActiveTextView();
            // Without an active view there is no position to look up, so neither route is tried.
            if(activeView == null)
                return null;

            if(codeAnalysisDocument != null && codeAnalysisDocument.SupportsSemanticModel)
            {
                Workspace workspace = codeAnalysisDocument?.Project?.Solution?.Workspace;
                // Obtained synchronously. A null model or workspace ends the lookup here instead
                // of falling through to the feature route.
                SemanticModel semanticModel = codeAnalysisDocument.GetSemanticModelSync();

                if(semanticModel == null || workspace == null)
                    return null;

                return Microsoft.CodeAnalysis.FindSymbols.SymbolFinder.FindSymbolAtPosition(semanticModel, activeView.Selection.StartPosition, workspace);
            }

            TextEditor.ITextDocument activeTextDocument = GetActiveTextDocument();
            if(activeTextDocument == null)
                return null;

            // With no Roslyn model to ask, the language is inferred from the file name or
            // extension.
            string language = Platform.KnownLanguageNames
                .GetLanguageFromFileNameOrExtension(activeTextDocument.FilePath);

            // A language with no registered SymbolFinderFeature yields no symbol.
            SymbolFinderFeature symbolFinder = LanguageFeatures.GetFeature<SymbolFinderFeature>(language);
            if(symbolFinder == null)
                return null;

            // Blocks the calling thread until the asynchronous lookup completes.
            return symbolFinder.FindSymbolAtPositionAsync(
                   activeTextDocument, activeView.Selection.StartPosition).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Asks DTE for the active document's language. A missing DTE or active document yields
        /// null, and any exception thrown while asking DTE becomes an empty string.
        /// </summary>
        string GetActiveDocumentLanguageFormDTE()
        {
            try
            {
                return VsServices.DTE?.ActiveDocument?.Language;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Shared worker behind every public GetActiveNode overload. A missing input, cancellation
        /// before parsing, a null root or an exception from FindNode each give null instead of a
        /// throw.
        /// </summary>
        async Task<SyntaxNode> GetActiveNode(TextEditor.ITextDocument textDocument, TextEditor.ITextView activeView,
                                            Document activeDocument, CancellationToken cancellationToken, bool getInnermostNode)
        {
            if(textDocument == null)
                return null;

            if(activeView == null)
                return null;

            if(activeDocument == null)
                return null;

            // When text is selected, the node is taken at the selection start instead of the
            // caret, so a range always resolves at its first character.
            int caretPos = activeView.Caret.CaretPosition;
            if(!activeView.Selection.IsEmpty)
                caretPos = activeView.Selection.StartPosition;

            // Cancellation is checked once here, before parsing; after that it is left to
            // GetSyntaxRootAsync.
            if(cancellationToken.IsCancellationRequested)
                return null;

            SyntaxNode root = await activeDocument.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
            if(root == null)
                return null;

            try
            {
                // Uses a zero-length span at the position. The true argument lets the search enter
                // trivia such as comments and directives, and getInnermostNode chooses the
                // innermost of nodes that share the same span. FindNode throws when the span lies
                // outside the root, which the catch turns into null.
                SyntaxNode activeNode = root.FindNode(new TextSpan(caretPos, 0), true, getInnermostNode);
                return activeNode;
            }
            catch
            {
                return null;
            }
        }

        #region IActiveContextServices Members

        /// <summary>
        /// Returns the active Roslyn document's project when that document has a semantic model.
        /// Otherwise it looks up the CodeRush document's project name in the active workspace's
        /// current solution.
        /// </summary>
        public Project GetActiveProject()
        {
            Document codeAnalysisDocument = GetActiveDocument();
            if(codeAnalysisDocument != null && codeAnalysisDocument.SupportsSemanticModel)
                return codeAnalysisDocument.Project;

            Solution currentSolution = Workspaces.GetActiveWorkspace()?.CurrentSolution;
            if(currentSolution == null)
                return null;

            TextEditor.ITextDocument crActiveDocument = GetActiveTextDocument();
            string activeProjectName = crActiveDocument?.GetProject()?.Name;

            if(string.IsNullOrEmpty(activeProjectName))
                return null;

            // A name ending in "-XamlProject" is mapped to its base project, e.g.
            // "Shop-XamlProject" becomes "Shop".
            if(activeProjectName.EndsWith("-XamlProject"))
                activeProjectName = activeProjectName.Remove(activeProjectName.Length - "-XamlProject".Length);

            // Returns the first project with exactly that name, or null when none matches.
            return currentSolution.Projects.Where(p => p.Name == activeProjectName).FirstOrDefault();
        }

        public TextEditor.ITextDocument GetActiveTextDocument()
        {
            ITextDocument visualStudioTextDocument = GetActiveVisualStudioTextDocument();
            return GetTextDocument(visualStudioTextDocument);
        }

        public TextEditor.ITextDocument GetTextDocument(string filePath)
        {
            return DocumentServices.FindDocument(filePath);
        }

        public System.Collections.Generic.IEnumerable<TextEditor.ITextDocument> GetAllOpenedDocuments()
        {
            return DocumentServices.GetAllOpenedDocuments();
        }

        /// <summary>
        /// Wraps a Visual Studio document as a CodeRush document; null stays null.
        /// </summary>
        public TextEditor.ITextDocument GetTextDocument(ITextDocument textDocument)
        {
            return textDocument?.ToCRTextDocument();
        }

        IVsTextView GetActiveVsTextView()
        {
            return VsServices.GetActiveVsTextView();
        }

        /// <summary>
        /// Goes from the active IVsTextView to its WPF view and wraps that; null if either step
        /// finds nothing.
        /// </summary>
        public TextEditor.ITextView GetActiveTextView()
        {
            IVsTextView activeVsTextView = GetActiveVsTextView();
            if(activeVsTextView == null)
                return null;

            IWpfTextView WpfTextView = GetWpfTextView(activeVsTextView);
            if(WpfTextView == null)
                return null;

            return WpfTextView.ToCRTextView();
        }

        public TextEditor.ITextBuffer GetActiveTextBuffer()
        {
            ITextBuffer visualStudioTextBuffer = GetActiveVisualStudioTextBuffer();
            return visualStudioTextBuffer?.ToCRTextBuffer();
        }

        public Document GetActiveDocument()
        {
            ITextDocument visualStudioTextDocument = GetActiveVisualStudioTextDocument();
            return GetCodeAnalysisDocument(visualStudioTextDocument);
        }

        /// <summary>
        /// Returns only "C#" or "Visual Basic", otherwise an empty string. For XAML or XML
        /// documents the active project's language is used instead, so a XAML file in a C# project
        /// reports "C#".
        /// </summary>
        public string GetActiveRoslynLanguage()
        {
            string language = GetActiveDocumentLanguage();
            if(language == "XAML" || language == "XML")
                language = GetActiveProject()?.Language;

            if(language != "C#" && language != "Visual Basic")
                return string.Empty;

            return language;
        }

        /// <summary>
        /// DTE decides whether any language is reported: when it gives null or empty, that value is
        /// returned at once. Otherwise a language detected from the active file's path overrides
        /// DTE's answer, and the result goes through CorrectLanguageName.
        /// </summary>
        public string GetActiveDocumentLanguage()
        {
            string language = GetActiveDocumentLanguageFormDTE();
            if(string.IsNullOrEmpty(language))
                return language;

            TextEditor.ITextDocument crDocument = GetActiveTextDocument();
            string detectedLanguage = Platform.KnownLanguageNames
                                      .GetLanguageFromFileNameOrExtension(crDocument?.FilePath);

            if(!string.IsNullOrEmpty(detectedLanguage))
                language = detectedLanguage;

            return CorrectLanguageName(language);
        }

        /// <summary>
        /// Variant for a given buffer that never asks DTE and relies only on path detection. It
        /// returns null when the buffer has no Visual Studio document or the path yields no
        /// language.
        /// </summary>
        public string GetActiveDocumentLanguage(TextEditor.ITextBuffer textBuffer)
        {
            if(textBuffer == null)
                return null;

            ITextBuffer visualStudioTextBuffer = textBuffer.ToVisualStudioTextBuffer();
            if(visualStudioTextBuffer == null)
                return null;

            ITextDocument visualStudioTextDocument = VsServices.GetTextDocument(visualStudioTextBuffer);
            if(visualStudioTextDocument == null)
                return null;

            string detectedLanguage = Platform.KnownLanguageNames
                                      .GetLanguageFromFileNameOrExtension(visualStudioTextDocument.FilePath);

            if(string.IsNullOrEmpty(detectedLanguage))
                return null;

            return CorrectLanguageName(detectedLanguage);
        }

        /// <summary>
        /// Converts the active stream selection into a Roslyn span from its start position and
        /// length, e.g. start 10 and length 4 become TextSpan(10, 4). With no active view the
        /// result is an empty span at 0.
        /// </summary>
        public TextSpan GetSelectionSpan()
        {
            IWpfTextView wpfTextView = GetActiveWpfTextView();
            if(wpfTextView == null)
                return TextSpan.FromBounds(0, 0);

            VirtualSnapshotSpan span = wpfTextView.Selection.StreamSelectionSpan;
            return new TextSpan((int)span.Start.Position, span.Length);
        }

        /// <summary>
        /// Returns a completed task holding null when there is no active Roslyn document.
        /// </summary>
        public Task<SourceText> GetActiveSourceText(CancellationToken cancellationToken)
        {
            Document document = GetActiveDocument();
            if(document == null)
                return Task.FromResult<SourceText>(null);

            return document.GetTextAsync(cancellationToken);
        }

        public Task<SyntaxNode> GetActiveNode(CancellationToken cancellationToken)
        {
            return GetActiveNode(cancellationToken, getInnermostNode: false);
        }

        /// <summary>
        /// Reads the active CodeRush document, view and Roslyn document at call time and hands all
        /// three to the shared worker.
        /// </summary>
        public Task<SyntaxNode> GetActiveNode(CancellationToken cancellationToken, bool getInnermostNode)
        {
            TextEditor.ITextDocument textDocument = GetActiveTextDocument();
            TextEditor.ITextView activeView = GetActiveTextView();
            Document activeDocument = GetActiveDocument();

            return GetActiveNode(textDocument, activeView, activeDocument, cancellationToken, getInnermostNode);
        }

        public Task<SyntaxNode> GetActiveNode(TextEditor.ITextDocument textDocument, CancellationToken cancellationToken)
        {
            return GetActiveNode(textDocument, cancellationToken, getInnermostNode: false);
        }

        public Task<SyntaxNode> GetActiveNode(TextEditor.ITextDocument textDocument, CancellationToken cancellationToken, bool getInnermostNode)
        {
            if(textDocument == null)
                return Task.FromResult<SyntaxNode>(null);

            // A document with no view yields a null node without any parsing.
            TextEditor.ITextView activeView = textDocument.GetActiveTextView();
            if(activeView == null)
                return Task.FromResult<SyntaxNode>(null);

            return GetActiveNode(textDocument, activeView, cancellationToken, getInnermostNode);
        }


        public Task<SyntaxNode> GetActiveNode(TextEditor.ITextDocument textDocument, TextEditor.ITextView textView,
                                              CancellationToken cancellationToken)
        {
            return GetActiveNode(textDocument, textView, cancellationToken, getInnermostNode: false);
        }

        public Task<SyntaxNode> GetActiveNode(TextEditor.ITextDocument textDocument, TextEditor.ITextView textView,
                                                CancellationToken cancellationToken, bool getInnermostNode)
        {
            if(textDocument == null)
                return Task.FromResult<SyntaxNode>(null);

            if(textView == null)
                return Task.FromResult<SyntaxNode>(null);

            // Here the Roslyn document comes from the given CodeRush document, not from the active
            // editor.
            var document = textDocument.GetCodeAnalysisDocument();
            if(document == null)
                return Task.FromResult<SyntaxNode>(null);

            return GetActiveNode(textDocument, textView, document, cancellationToken, getInnermostNode);
        }

        /// <summary>
        /// Unlike GetActiveNode, this always uses the caret position, even when text is selected.
        /// The true argument to FindToken also searches inside trivia. Null covers a missing
        /// document or view, cancellation before parsing, a null root, or an exception from
        /// FindToken.
        /// </summary>
        public async Task<SyntaxToken?> GetActiveToken(CancellationToken cancellationToken)
        {
            Document activeDocument = GetActiveDocument();
            TextEditor.ITextView activeView = GetActiveTextView();
            if(activeDocument == null || activeView == null)
                return null;

            int caretPos = activeView.Caret.CaretPosition;

            if(cancellationToken.IsCancellationRequested)
                return null;

            SyntaxNode root = await activeDocument.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
            if(root == null)
                return null;

            try
            {
                return root.FindToken(caretPos, true);
            }
            catch
            {
                return null;
            }
        }

        public bool ActiveIsBuiltInType()
        {
            var activeSymbol = GetActiveSymbol() as ITypeSymbol;

            return activeSymbol.IsBuiltInTypeForAllLanguages();
        }

        public bool ActiveIsDeclaredIdentifier(bool canBeInAssembly)
        {
            var activeSymbol = GetActiveSymbol();

            return activeSymbol.IsDeclaredIdentifier(canBeInAssembly);
        }

        public bool ActiveIsPrimitive()
        {
            // Runs the node lookup without cancellation and waits for it; no active node counts as
            // not primitive.
            var activeNode = GetActiveNode(CancellationToken.None).WaitForResult();
            if(activeNode == null)
                return false;

            // Leaves the primitive test to the SyntaxNodeFacts feature registered for the node's
            // own language.
            return LanguageFeatures.GetFeature<SyntaxNodeFacts>(activeNode.Language).IsPrimitive(activeNode);
        }

        /// <summary>
        /// Splits the caret's line at the caret, e.g. on "int x = 5;" with the caret after "x",
        /// leftText is "int x" and rightText is " = 5;". Both stay empty when no buffer or view is
        /// active.
        /// </summary>
        public void GetCaretSurroundingText(out string leftText, out string rightText)
        {
            leftText = "";
            rightText = "";
            ITextBuffer wpfTextBuffer = GetActiveVisualStudioTextBuffer();
            if(wpfTextBuffer == null)
                return;
            IWpfTextView wpfTextView = GetActiveWpfTextView();
            if(wpfTextView == null)
                return;
            SnapshotPoint current = wpfTextView.Caret.Position.BufferPosition;
            // The line and both parts come from the caret point's own snapshot.
            ITextSnapshotLine line = current.Snapshot.GetLineFromPosition(current.Position);
            // line.End excludes the line break, so rightText never contains it.
            SnapshotSpan prev = new SnapshotSpan(line.Start, current);
            SnapshotSpan next = new SnapshotSpan(current, line.End);
            leftText = prev.GetText();
            rightText = next.GetText();

        }
        #endregion

    }
}
