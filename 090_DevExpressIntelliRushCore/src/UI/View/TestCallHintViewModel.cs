/*
 * View model exposing a call-hint descriptor as a change-notifying property through SetProperty,
 * and looking up a dispatcher service, preferring one registered locally.
 */
using DevExpress.Mvvm;

namespace DevExpress.IntelliRush.Core.UI.View {
	public class TestCallHintViewModel : ViewModelBase {
		private CallHintDescriptor callHintDescriptor;
		public IDispatcherService DispatcherService {
			get { return ServiceContainer.GetService<IDispatcherService>(ServiceSearchMode.PreferLocal); }
		}
		public CallHintDescriptor CallHintDescriptor {
			get { return callHintDescriptor; }
			set {
				SetProperty(ref callHintDescriptor, value, () => CallHintDescriptor);
			}
		}
	}
}
