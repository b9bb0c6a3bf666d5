/*
 * Contract for an object that holds an ElementVisualInfo and rebuilds it from a factory and
 * options.
 */
namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public interface IVisualInfoOwner
	{
		void UpdateVisualInfo(IVisualInfoFactory visualInfoFactory, Options.IOptionsProvider optionsProvider);
		ElementVisualInfo VisualInfo { get; }
	}
}
