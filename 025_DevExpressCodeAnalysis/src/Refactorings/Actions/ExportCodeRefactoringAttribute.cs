using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeAnalysis.Refactorings.Actions {
	/// <summary>
	/// Exports a refactoring to the engine's composition as a <see cref="RefactoringAction"/>, under its name.
	/// </summary>
	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class ExportCodeRefactoringAttribute : ExportAttribute {
		public ExportCodeRefactoringAttribute() : base(typeof(RefactoringAction)) { }
		public string Name { get; set; }
	}
}
