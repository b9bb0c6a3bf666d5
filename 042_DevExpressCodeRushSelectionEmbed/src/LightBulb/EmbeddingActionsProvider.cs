/*
 * Supplies the light bulb menu and the refactoring catalog with one "Embed Selection" action for
 * each embedding the smart-selection service offers. It uses no async work: the list is built
 * synchronously and wrapped in an already completed task. An empty list is returned whenever the
 * catalog has the refactoring switched off for the active language, the workspace shows metadata
 * as source, or the service cannot embed the current selection.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeRush.Foundation.LightBulb;
using DevExpress.CodeRush.Platform;
using System.Linq;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Selection;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeRush.Foundation.Embeddings;
using DevExpress.CodeAnalysis.Refactorings.Actions;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Services;

namespace DevExpress.CodeRush.Selection.Embeddings.LightBulb
{
    [Export(typeof(ICodeRefactoring))]
    [CRPriority(30)]
    class EmbeddingActionsProvider : ILightBulbActionProvider, ICodeRefactoring
    {
        ISmartSelectionService service;
        /// <summary>
        /// May be null, and then the catalog check is skipped.
        /// </summary>
        IActiveContextServices activeContext;

        public EmbeddingActionsProvider()
        { }

        /// <summary>
        /// Passing no active context means the provider never consults the refactoring catalog.
        /// </summary>
        public EmbeddingActionsProvider(ISmartSelectionService service)
            : this(service, null)
        { }

        public EmbeddingActionsProvider(ISmartSelectionService service, IActiveContextServices activeContext) {
            this.service = service;
            this.activeContext = activeContext;
        }

        private bool IsEnabledInCatalog(string language) {
            IRefactoringCatalogService refactoringCatalogService = ServiceLocator.RefactoringCatalogService;
            // With no catalog service, or when the language is unknown, the refactoring counts as
            // enabled.
            if (refactoringCatalogService == null || language == null)
                return true;
            // Name is the catalog lookup key, so renaming it changes which catalog entry applies.
            return refactoringCatalogService.RefactoringIsEnabled(Name, language);
        }

        List<ILightBulbAction> GetAvailableActions(LightBulbActionContext context)
        {
            // The caller always gets a list, empty rather than null when nothing applies.
            List<ILightBulbAction> actions = new List<ILightBulbAction>();

            if (activeContext != null && !IsEnabledInCatalog(activeContext.GetActiveDocumentLanguage()))
                return actions;

            // Metadata-as-source documents are generated, read-only views, so embeddings are not
            // offered there.
            if (context.WorkspaceKind == "MetadataAsSource")
                return actions;

            if (service.CanEmbedSelection())
            {
                IEnumerable<Embedding> embeddings = service.GetAvailableEmbeddings();
                if (embeddings == null)
                    return actions;
                foreach (Embedding embedding in embeddings)
                {
                    // Embeddings hidden from the menu are left out; for example, of three
                    // embeddings with one hidden, two actions result.
                    if (embedding.VisibleOnMenu)
                        actions.Add(new EmbeddingLightBulbAction(service, embedding));
                }
            }
            return actions;
        }

        public Task<List<ILightBulbAction>> GetAvailableActions(LightBulbActionContext context, CancellationToken cancellationToken)
        {
            return Task.FromResult(GetAvailableActions(context));
        }

        public string Description { get { return "Embeds the selection inside the specified code block."; } }

        public bool IsEnabled
        {
            get { return true; }
        }

        public string Name
        {
            get { return "Embed Selection"; }
        }

        public bool UseMenu
        {
            get { return true; }
        }

        public string[] Languages
        {
            // Claims every known language, while the per-language on/off choice is left to the
            // catalog check.
            get { return KnownLanguageNames.All.ToArray(); }
        }
    }
}
