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
		public IUndoUnit CreateRenameDocumentUndoUnit(string projectFilePath, string filePath, string newName) {
			string renamedPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filePath), newName + System.IO.Path.GetExtension(filePath));
			return new RenameDocumentUndoUnit(ServiceProviderFactory, projectFilePath, renamedPath, System.IO.Path.GetFileNameWithoutExtension(filePath));
		}

		/// <summary>Undoes a file's rename: the file, now at filePath, gets its former name back; its reverse renames it again.</summary>
		class RenameDocumentUndoUnit : UndoUnit {
			readonly IServiceProviderFactory serviceProviderFactory;
			readonly string projectFilePath;
			readonly string filePath;
			readonly string formerName;

			public RenameDocumentUndoUnit(IServiceProviderFactory serviceProviderFactory, string projectFilePath, string filePath, string formerName) {
				this.serviceProviderFactory = serviceProviderFactory;
				this.projectFilePath = projectFilePath;
				this.filePath = filePath;
				this.formerName = formerName;
			}

			protected override string Description {
				get { return "Rename " + System.IO.Path.GetFileName(filePath); }
			}

			protected override void Execute() {
				var serviceProvider = serviceProviderFactory?.GetGlobalServiceProvider();
				if (serviceProvider != null)
					VsUtils.RenameDocument(serviceProvider, projectFilePath, filePath, formerName);
			}

			protected override UndoUnit ReverseUnit() {
				string formerPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(filePath), formerName + System.IO.Path.GetExtension(filePath));
				return new RenameDocumentUndoUnit(serviceProviderFactory, projectFilePath, formerPath, System.IO.Path.GetFileNameWithoutExtension(filePath));
			}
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
