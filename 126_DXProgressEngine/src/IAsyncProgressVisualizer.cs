using DevExpress.CodeRush.Core;

namespace DX_ProgressEngine
{
	/// <summary>
	/// A progress visualizer that AsyncWrapper can run on a thread of its own: a visualizer whose
	/// form lives in a WindowBox.
	/// </summary>
	public interface IAsyncProgressVisualizer : IProgressVisualizer, IFormContainer
	{
	}
}
