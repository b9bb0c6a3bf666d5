// Stand-in for DevExpress.Mvvm.ViewModelBase of the maker's MVVM suite: a BindableBase with a
// parent view model and a service container that falls back to the parent's services.
using System.ComponentModel;
using System.Windows;

namespace DevExpress.Mvvm {
    public interface ISupportParentViewModel {
        object ParentViewModel { get; set; }
    }
    public interface ISupportServices {
        IServiceContainer ServiceContainer { get; }
    }
    public abstract class ViewModelBase : BindableBase, ISupportParentViewModel, ISupportServices {
        static bool? isInDesignMode;
        object parentViewModel;
        IServiceContainer serviceContainer;

        public static bool IsInDesignMode {
            get {
                if(Native.ViewModelDesignHelper.IsInDesignModeOverride.HasValue)
                    return Native.ViewModelDesignHelper.IsInDesignModeOverride.Value;
                if(!isInDesignMode.HasValue)
                    isInDesignMode = (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
                return isInDesignMode.Value;
            }
        }
        protected object ParentViewModel {
            get { return parentViewModel; }
            set {
                if(parentViewModel == value)
                    return;
                parentViewModel = value;
                OnParentViewModelChanged(value);
            }
        }
        object ISupportParentViewModel.ParentViewModel {
            get { return ParentViewModel; }
            set { ParentViewModel = value; }
        }
        protected virtual void OnParentViewModelChanged(object parentViewModel) {
            RaisePropertyChanged(nameof(ParentViewModel));
        }
        protected IServiceContainer ServiceContainer {
            get { return serviceContainer ?? (serviceContainer = new ServiceContainer(this)); }
        }
        IServiceContainer ISupportServices.ServiceContainer { get { return ServiceContainer; } }
        protected virtual T GetService<T>() where T : class {
            return ServiceContainer.GetService<T>();
        }
    }
}
