using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeRush.Platform {
	/// <summary>
	/// The engine as the host starts it: the composition hands it every exported service and
	/// startable part. Starting registers the engine, initializes the services in their
	/// composition order, starts the parts by Order and registers the commands; stopping undoes
	/// it in the reverse order. A part that throws is logged and the others go on.
	/// </summary>
	public abstract class HostCodeRushEngine {
		bool started;

		[ImportMany(typeof(IService))]
		public IEnumerable<IService> Services { get; set; }
		[ImportMany(typeof(IStartable))]
		public IEnumerable<IStartable> Startables { get; set; }

		protected abstract void RegisterCommands();
		protected abstract void RegisterEngine(object package);
		protected abstract void UnRegisterEngine();

		IEnumerable<IService> GetServices() {
			return Services ?? Enumerable.Empty<IService>();
		}
		IEnumerable<IStartable> GetStartables() {
			return (Startables ?? Enumerable.Empty<IStartable>()).OrderBy(s => s.Order);
		}

		protected void StartEngine(object package) {
			if (started)
				return;
			started = true;
			NotifyListeners(l => l.EngineStart());
			RegisterEngine(package);
			foreach (IService service in GetServices().ToList())
				try {
					service.InitializeService();
				}
				catch (Exception ex) {
					Log.SendException(String.Format("Service {0} failed to initialize.", service.Name), ex);
				}
			foreach (IService service in GetServices().ToList())
				try {
					service.ServicesInitialized();
				}
				catch (Exception ex) {
					Log.SendException(ex);
				}
			foreach (IStartable startable in GetStartables().ToList())
				try {
					startable.Start();
				}
				catch (Exception ex) {
					Log.SendException(ex);
				}
			RegisterCommands();
			NotifyListeners(l => l.EngineStarted());
		}

		protected void StopEngine() {
			if (!started)
				return;
			started = false;
			NotifyListeners(l => l.EngineStop());
			foreach (IStartable startable in GetStartables().Reverse().ToList())
				try {
					startable.Stop();
				}
				catch (Exception ex) {
					Log.SendException(ex);
				}
			foreach (IService service in GetServices().Reverse().ToList())
				try {
					service.FinalizeService();
				}
				catch (Exception ex) {
					Log.SendException(String.Format("Service {0} failed to finalize.", service.Name), ex);
				}
			foreach (IService service in GetServices().Reverse().ToList())
				try {
					service.ServicesFinalized();
				}
				catch (Exception ex) {
					Log.SendException(ex);
				}
			UnRegisterEngine();
			NotifyListeners(l => l.EngineStopped());
		}

		/// <summary>The services and parts that listen to the engine's start and stop, each told once.</summary>
		void NotifyListeners(Action<IEngineListener> notify) {
			foreach (IEngineListener listener in GetServices().OfType<IEngineListener>().Concat(GetStartables().OfType<IEngineListener>()).Distinct().ToList())
				try {
					notify(listener);
				}
				catch (Exception ex) {
					Log.SendException(ex);
				}
		}

		/// <summary>The first service of the engine that serves TService, or null.</summary>
		protected TService GetService<TService>() where TService : class, IService {
			return GetServices().OfType<TService>().FirstOrDefault();
		}

		protected IStartable GetStartable(Predicate<IStartable> predicate) {
			return GetStartables().FirstOrDefault(s => predicate(s));
		}
	}
}
