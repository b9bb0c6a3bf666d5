/*
 * Adds files to projects and excludes them from projects through VsUtils, optionally recording
 * each change for undo. Every operation fetches the global service provider and returns false if
 * it or the factory is missing. It builds an undo unit when one is requested and a factory was
 * imported, and registers that unit only after the Visual Studio call reports success, so failures
 * leave no undo entry.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Undo;
using DevExpress.CodeRush.Foundation.Undo;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.VisualStudio.Utils;
using System.Composition;
using System.IO;

namespace DevExpress.CodeRush.VisualStudio.Services {
    [Export(typeof(ISolutionOperationsService))]
    [Shared]
    class VSSolutionOperationsService : ISolutionOperationsService {
        [Import]
        public IServiceProviderFactory ServiceProviderFactory { get; set; }

        [Import]
        public IRefactoringUndoUnitFactory UndoUnitFactory { get; set; }

        [Import]
        public IUndoServices UndoServices { get; set; }

        public bool AddFileToProject(string projectFilePath, string filePath, bool withUndo = false) {
            if (ServiceProviderFactory == null)
                return false;

            var serviceProvider = ServiceProviderFactory.GetGlobalServiceProvider();
            if (serviceProvider == null)
                return false;

            DevExpress.CodeRush.TextEditor.IUndoUnit undoUnit = null;
            if (withUndo && UndoUnitFactory != null)
                undoUnit = UndoUnitFactory.CreateAddFileToProjectUndoUnit(projectFilePath, filePath);

            if (VsUtils.AddFileToProject(serviceProvider, projectFilePath, filePath)) {
                if (undoUnit != null && UndoServices != null)
                    UndoServices.AddUndo(undoUnit);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Besides the provider checks, this requires all three paths to be non-empty and fileToAdd
        /// to exist on disk.
        /// </summary>
        public bool AddFileToSharedProject(string projectFilePath, string fileFromSharedProject, string fileToAdd, bool withUndo = false) {
            if (string.IsNullOrEmpty(fileToAdd) ||  string.IsNullOrEmpty(fileFromSharedProject) || string.IsNullOrEmpty(projectFilePath) || ServiceProviderFactory == null)
                return false;

            if (!File.Exists(fileToAdd))
                return false;

            var serviceProvider = ServiceProviderFactory.GetGlobalServiceProvider();
            if (serviceProvider == null)
                return false;

            // The target is the project that owns fileFromSharedProject, looked up through
            // projectFilePath. The caller's projectFilePath is replaced by that project's FullName
            // before the undo unit and the add use it. If the item, its containing project or that
            // project's item collection is missing, nothing is added.
            var projectitem = VsUtils.GetProjectItem(serviceProvider, projectFilePath, fileFromSharedProject);
            if (projectitem == null) return false;
            var actualproj = projectitem.ContainingProject;
            if(actualproj == null || actualproj.ProjectItems == null) return false;
            projectFilePath = actualproj.FullName;

            DevExpress.CodeRush.TextEditor.IUndoUnit undoUnit = null;
            if (withUndo && UndoUnitFactory != null)
                undoUnit = UndoUnitFactory.CreateAddFileToProjectUndoUnit(projectFilePath, fileToAdd);
            if (VsUtils.AddFileToProject(serviceProvider, projectFilePath, fileToAdd)) {
                if (undoUnit != null && UndoServices != null)
                    UndoServices.AddUndo(undoUnit);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removal is done by excluding the file through VsUtils.ExcludeFileFromProject, and the
        /// undo unit recorded for it is the remove-from-project kind.
        /// </summary>
        public bool RemoveFileFromProject(string projectFilePath, string filePath, bool withUndo = false) {
            if (ServiceProviderFactory == null)
                return false;

            var serviceProvider = ServiceProviderFactory.GetGlobalServiceProvider();
            if (serviceProvider == null)
                return false;

            DevExpress.CodeRush.TextEditor.IUndoUnit undoUnit = null;
            if (withUndo && UndoUnitFactory != null)
                undoUnit = UndoUnitFactory.CreateRemoveFileFromProjectUndoUnit(projectFilePath, filePath);

            if (VsUtils.ExcludeFileFromProject(serviceProvider, projectFilePath, filePath)) {
                if (undoUnit != null && UndoServices != null)
                    UndoServices.AddUndo(undoUnit);
                return true;
            }

            return false;
        }
    }
}
