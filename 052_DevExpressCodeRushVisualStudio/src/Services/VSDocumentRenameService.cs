/*
 * Renames a document through Visual Studio and can record the rename for undo. The Document
 * overload only takes the project's and document's file paths and passes them to the path-based
 * overload. That overload fetches the global service provider, optionally builds an undo unit,
 * calls VsUtils.RenameDocument, and pushes the unit only when that call reports success.
 */
namespace DevExpress.CodeRush.VisualStudio.Services {
    using System.Composition;
    using DevExpress.CodeAnalysis;
    using DevExpress.CodeAnalysis.Undo;
    using DevExpress.CodeRush.Foundation.Undo;
    using DevExpress.CodeRush.Platform;
    using DevExpress.CodeRush.VisualStudio.Utils;
    using Microsoft.CodeAnalysis;

    [Export(typeof(IDocumentRenameService))]
    [Shared]
    class VSDocumentRenameService : IDocumentRenameService {
        [Import]
        public IServiceProviderFactory ServiceProviderFactory { get; set; }

        [Import]
        public IRefactoringUndoUnitFactory UndoUnitFactory { get; set; }

        [Import]
        public IUndoServices UndoServices { get; set; }

        public bool RenameDocument(Document document, string newName, bool withUndo = false) {
            if (document == null)
                return false;

            var documentProject = document.Project;
            if (documentProject == null)
                return false;

            string projectFilePath = documentProject.FilePath;
            string filePath = document.FilePath;
            return RenameDocument(projectFilePath, filePath, newName, withUndo);
        }

        /// <summary>
        /// Returns false without renaming when the factory or the global provider is missing. The
        /// undo unit is built before the rename is attempted but is registered only after
        /// VsUtils.RenameDocument returns true, so a failed rename leaves the undo stack unchanged.
        /// </summary>
        public bool RenameDocument(string projectFilePath, string filePath, string newName, bool withUndo = false) {
            if (ServiceProviderFactory == null)
                return false;

            var serviceProvider = ServiceProviderFactory.GetGlobalServiceProvider();
            if (serviceProvider == null)
                return false;

            DevExpress.CodeRush.TextEditor.IUndoUnit undoUnit = null;
            if (withUndo && UndoUnitFactory != null)
                undoUnit = UndoUnitFactory.CreateRenameDocumentUndoUnit(projectFilePath, filePath, newName);

            if (VsUtils.RenameDocument(serviceProvider, projectFilePath, filePath, newName)) {
                if (undoUnit != null && UndoServices != null)
                    UndoServices.AddUndo(undoUnit);
                return true;
            }

            return false;
        }
    }
}
