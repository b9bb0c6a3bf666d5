/*
 * Base view model for presenters that exposes text run properties and brushes taken from a
 * registered IPresenterPropertiesProvider. Both are read lazily and cached once the first non-null
 * value is found, so a provider registered later does not replace them. Registering a provider, or
 * changing the parent view model after construction, raises change notifications for both. Service
 * lookups run under one lock, and BeginInvoke posts work through a dispatcher service when one is
 * found, logging any exception.
 */
using DevExpress.CodeRush.Foundation.SmartTag.UI;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using System;
using System.Windows.Media.TextFormatting;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
  public abstract class PresenterPropertiesOwner : ViewModelBase, IPOCOViewModel {
    /// <summary>
    /// Static, so all instances and subclasses share one lock.
    /// </summary>
    private static readonly object locker = new object();
    /// <summary>
    /// Keeps OnParentViewModelChanged from raising notifications while the constructor assigns the
    /// parent.
    /// </summary>
    private bool isInCtor = true;
    private TextRunProperties textRunProperties;
    private PresenterBrushes brushes;

    public PresenterPropertiesOwner() : this(null) { }
    public PresenterPropertiesOwner(object parentViewModel) {
      try {
        isInCtor = true;
        // In design mode both values are filled at once from a default provider, so no service is
        // needed.
        if(IsInDesignMode) {
          var defaultProvider = new DefaultPresenterPropertiesProvider();
          textRunProperties = defaultProvider.TextRunProperties;
          brushes = defaultProvider.Brushes;
        }
        ((ISupportParentViewModel)this).ParentViewModel = parentViewModel;
      }
      finally {
        isInCtor = false;
      }
    }
    void IPOCOViewModel.RaisePropertyChanged(string propertyName) { base.RaisePropertyChanged(propertyName); }

    public void RegisterService(object service) {
      if(service == null) return;
      ServiceContainer.RegisterService(service, false);
      OnServiceRegistered(service);
    }
    /// <summary>
    /// A provider registration notifies both properties, but a value already cached is still
    /// returned.
    /// </summary>
    protected virtual void OnServiceRegistered(object service) {
      if(service is IPresenterPropertiesProvider) {
        RaisePropertyChanged(nameof(TextRunProperties));
        RaisePropertyChanged(nameof(Brushes));
      }
    }
    protected IPresenterPropertiesProvider PresenterPropertiesProvider { get { return GetService<IPresenterPropertiesProvider>(); } }
    public TextRunProperties TextRunProperties {
      get {
        if(textRunProperties == null) textRunProperties = PresenterPropertiesProvider?.TextRunProperties;
        return textRunProperties;
      }
    }
    protected override T GetService<T>() {
      lock(locker) return base.GetService<T>();
    }
    internal IDispatcherService DispatcherService { get { return GetService<IDispatcherService>(); } }

    /// <summary>
    /// With no dispatcher service the action runs at once on the calling thread. Otherwise it is
    /// posted, and its exceptions are logged inside the posted delegate, because they happen after
    /// this method has returned.
    /// </summary>
    protected void BeginInvoke(Action action) {
      try {
        if(DispatcherService == null)
          action();
        else
          DispatcherService.BeginInvoke(() => {
            try {
              action();
            }
            catch(Exception e) {
              Log.SendException(e);
            }
          });
      }
      catch(Exception e) {
        Log.SendException(e);
      }
    }
    public PresenterBrushes Brushes {
      get {
        if(brushes == null) brushes = PresenterPropertiesProvider?.Brushes;
        return brushes;
      }
    }
    protected override void OnParentViewModelChanged(object parentViewModel) {
      base.OnParentViewModelChanged(parentViewModel);
      // Skipped during construction; afterwards the new parent may supply different services, so
      // bindings are told to read again.
      if(!isInCtor)
        RaisePropertiesChanged(nameof(Brushes), nameof(TextRunProperties));
    }
  }
}
