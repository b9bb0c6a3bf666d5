using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.Foundation.Options {
	/// <summary>The engine's options dialog service, as the static CodeRush.Options hands it out.</summary>
	public interface IOptionServices : IService {
	}
}
