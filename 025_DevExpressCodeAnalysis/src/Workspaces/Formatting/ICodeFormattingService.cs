namespace DevExpress.CodeAnalysis.Workspaces.Formatting {
	/// <summary>The engine's code formatter, as the engine's composition exports it.</summary>
	public interface ICodeFormattingService {
	}
}
