using System;
using System.Collections.Concurrent;
using DevExpress.CodeAnalysis.Naming;
using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.Services {
	/// <summary>
	/// The engine's services for code that is not composed itself (helpers, refactorings made by hand): each service is
	/// registered under its type (by <see cref="ServiceLocatorRegistration"/> from the engine's composition, or by the
	/// host), and read back by that type.
	/// </summary>
	public static partial class ServiceLocator {
		static readonly ConcurrentDictionary<Type, object> services = new ConcurrentDictionary<Type, object>();

		public static void Register(Type serviceType, object service) {
			if(service == null)
				services.TryRemove(serviceType, out _);
			else
				services[serviceType] = service;
		}
		public static void Register<T>(T service) where T : class => Register(typeof(T), service);
		public static object GetService(Type serviceType) => services.TryGetValue(serviceType, out var service) ? service : null;
		public static T GetService<T>() where T : class => GetService(typeof(T)) as T;

		/// <summary>The registered naming conventions, else the engine's default ones.</summary>
		public static INameConventionService NameConventionService => GetService<INameConventionService>() ?? DefaultNameConventionService.Instance;
		public static IDispatcherService DispatcherService => GetService<IDispatcherService>();
	}
}
