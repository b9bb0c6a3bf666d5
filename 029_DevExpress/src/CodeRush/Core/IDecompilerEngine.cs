using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {

	public interface IDecompilerEngine {
		void NavigateToElement(IElement element);

		bool UseInNavigation { get; }
		string ActiveDecompiledNode { get; }
	}
}
