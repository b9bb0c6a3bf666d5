// Stand-in for the service container of the maker's MVVM suite (DevExpress.Mvvm.IServiceContainer,
// ServiceContainer, ServiceSearchMode): services registered on a view model, looked up locally or
// through the chain of parent view models.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm {
    public enum ServiceSearchMode { PreferLocal, LocalOnly, PreferParents }
    public interface IServiceContainer {
        void RegisterService(object service, bool yieldToParent = false);
        void UnregisterService(object service);
        void Clear();
        T GetService<T>(ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class;
    }
    public class ServiceContainer : IServiceContainer {
        class Entry { public object Service; public bool YieldToParent; }
        readonly List<Entry> entries = new List<Entry>();
        readonly object owner;
        public ServiceContainer(object owner) { this.owner = owner; }

        public void RegisterService(object service, bool yieldToParent = false) {
            if(service == null)
                throw new ArgumentNullException(nameof(service));
            UnregisterService(service);
            entries.Add(new Entry { Service = service, YieldToParent = yieldToParent });
        }
        public void UnregisterService(object service) {
            entries.RemoveAll(e => e.Service == service);
        }
        public void Clear() {
            entries.Clear();
        }
        public T GetService<T>(ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class {
            // The latest registration wins; one that yields to the parent is used only when no
            // parent has the service.
            Entry local = entries.LastOrDefault(e => e.Service is T && !e.YieldToParent);
            Entry yielding = entries.LastOrDefault(e => e.Service is T && e.YieldToParent);
            if(searchMode == ServiceSearchMode.LocalOnly)
                return (T)(local ?? yielding)?.Service;
            T fromParent = GetParentContainer()?.GetService<T>(searchMode);
            if(searchMode == ServiceSearchMode.PreferParents)
                return fromParent ?? (T)(local ?? yielding)?.Service;
            return (T)local?.Service ?? fromParent ?? (T)yielding?.Service;
        }
        IServiceContainer GetParentContainer() {
            object parent = (owner as ISupportParentViewModel)?.ParentViewModel;
            return parent == owner ? null : (parent as ISupportServices)?.ServiceContainer;
        }
    }
    public static class ServiceContainerExtensions {
        public static T GetRequiredService<T>(this IServiceContainer container, ServiceSearchMode searchMode = ServiceSearchMode.PreferLocal) where T : class {
            return container.GetService<T>(searchMode) ?? throw new InvalidOperationException("Service not found: " + typeof(T).Name);
        }
    }
    public interface IDispatcherService {
        void BeginInvoke(Action action);
    }
}
