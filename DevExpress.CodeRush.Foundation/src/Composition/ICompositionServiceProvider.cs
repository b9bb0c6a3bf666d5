using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.Foundation {
	/// <summary>Hands out the composition service of the engine's container (the package exports it).</summary>
	public interface ICompositionServiceProvider {
		ICompositionService GetCompositionService();
	}
}
