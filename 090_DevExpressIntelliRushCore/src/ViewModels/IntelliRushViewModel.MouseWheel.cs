using System.Windows.Input;

namespace DevExpress.IntelliRush.Core {
	public partial class IntelliRushViewModel {
		/// <summary>
		/// The wheel over the editor while the popup is up scrolls the list, through the list's mouse processor
		/// registered with this model.
		/// </summary>
		public void PreprocessMouseWheel(MouseWheelEventArgs e) {
			IListBoxMouseProcessorService processor = ServiceContainer.GetService<IListBoxMouseProcessorService>();
			if(processor != null)
				processor.PreprocessMouseWheel(e);
		}
	}
}
