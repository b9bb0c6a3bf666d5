/*
 * Holds a CallHintDescriptor with change notification for a bound view and exposes a dispatcher
 * service. The service is looked up from the view model's service container on every read, and one
 * registered locally is preferred over a parent's.
 */
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Intellisense.UI
{
    public class TestCallHintViewModel : ViewModelBase
    {
        CallHintDescriptor callHintDescriptor;
        public TestCallHintViewModel()
        {            
        }
        public IDispatcherService DispatcherService
        {
            get
            {
                return this.ServiceContainer.GetService<IDispatcherService>(ServiceSearchMode.PreferLocal);
            }
        }
        public CallHintDescriptor CallHintDescriptor
        {
            get { return this.callHintDescriptor; }
            set { SetProperty(ref this.callHintDescriptor, value, () => CallHintDescriptor); }
        }
    }
}
