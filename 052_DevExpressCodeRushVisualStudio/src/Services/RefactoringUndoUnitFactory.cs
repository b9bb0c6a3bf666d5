using DevExpress.CodeAnalysis.Undo;
using DevExpress.CodeRush.Foundation.Undo;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio.Utils;
using System.Composition;

namespace DevExpress.CodeRush.VisualStudio.Services {
	/// <summary>The undo steps of files added to and taken out of projects, done again through the IDE's projects.</summary>
	[Export(typeof(IRefactoringUndoUnitFactory))]
	[Shared]
	class RefactoringUndoUnitFactory : IRefactoringUndoUnitFactory {
		[Import]
		public IServiceProviderFactory ServiceProviderFactory { get; set; }
		[Import]
		public IUndoServices UndoServices { get; set; }

		public IUndoUnit CreateAddFileToProjectUndoUnit(string projectFilePath, string filePath) {
			return new ProjectFileUndoUnit(ServiceProviderFactory, projectFilePath, filePath, true);
		}
		public IUndoUnit CreateRemoveFileFromProjectUndoUnit(string projectFilePath, string filePath) {
			return new ProjectFileUndoUnit(ServiceProviderFactory, projectFilePath, filePath, false);
		}
		public void RegisterUndoUnit(IUndoUnit unit) {
			UndoServices?.AddUndo(unit);
		}

		/// <summary>Undoes a file's addition (takes the file out of the project) or its removal (adds it again); its reverse redoes it.</summary>
		class ProjectFileUndoUnit : UndoUnit {
			readonly IServiceProviderFactory serviceProviderFactory;
			readonly string projectFilePath;
			readonly string filePath;
			readonly bool added;

			public ProjectFileUndoUnit(IServiceProviderFactory serviceProviderFactory, string projectFilePath, string filePath, bool added) {
				this.serviceProviderFactory = serviceProviderFactory;
				this.projectFilePath = projectFilePath;
				this.filePath = filePath;
				this.added = added;
			}

			protected override string Description {
				get { return (added ? "Add " : "Remove ") + System.IO.Path.GetFileName(filePath); }
			}

			protected override void Execute() {
				var serviceProvider = serviceProviderFactory?.GetGlobalServiceProvider();
				if (serviceProvider == null)
					return;
				if (added)
					VsUtils.ExcludeFileFromProject(serviceProvider, projectFilePath, filePath);
				else
					VsUtils.AddFileToProject(serviceProvider, projectFilePath, filePath);
			}

			protected override UndoUnit ReverseUnit() {
				return new ProjectFileUndoUnit(serviceProviderFactory, projectFilePath, filePath, !added);
			}
		}
	}
}
