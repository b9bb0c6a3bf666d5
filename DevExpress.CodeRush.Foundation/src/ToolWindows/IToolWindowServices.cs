using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.Foundation.ToolWindows {
	/// <summary>The engine's tool windows, as the static CodeRush.ToolWindows hands them out.</summary>
	public interface IToolWindowServices : IService {
	}
}
