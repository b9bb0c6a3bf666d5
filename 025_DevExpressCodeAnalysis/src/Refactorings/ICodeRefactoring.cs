namespace DevExpress.CodeAnalysis.Refactorings {
	/// <summary>A refactoring as the engine's catalog of refactorings lists it (exported as ICodeRefactoring).</summary>
	public interface ICodeRefactoring {
		string Name { get; }
		string Description { get; }
		bool IsEnabled { get; }
		/// <summary>True when it is offered in the light bulb's menu.</summary>
		bool UseMenu { get; }
		string[] Languages { get; }
	}

	/// <summary>Which refactorings the user has turned on, per language (the options' catalog of refactorings).</summary>
	public interface IRefactoringCatalogService {
		bool RefactoringIsEnabled(string name, string language);
	}
}
