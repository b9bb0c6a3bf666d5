using System;

namespace DevExpress.ZenmeRix.Loader {
	public class LoadingEventArgs : EventArgs { }
	public class LoadedEventArgs : EventArgs { }
	public class UnloadingEventArgs : EventArgs { }
	public class UnloadedEventArgs : EventArgs { }
	public delegate void LoadingEventHandler(LoadingEventArgs ea);
	public delegate void LoadedEventHandler(LoadedEventArgs ea);
	public delegate void UnloadingEventHandler(UnloadingEventArgs ea);
	public delegate void UnloadedEventHandler(UnloadedEventArgs ea);

	/// <summary>
	/// The platform's connection to the IDE: ZenmeRixLoader reports each step of loading and
	/// unloading here, and the package that started the loader listens.
	/// </summary>
	public static class Connect {
		public static event LoadingEventHandler Loading;
		public static event LoadedEventHandler Loaded;
		public static event UnloadingEventHandler Unloading;
		public static event UnloadedEventHandler Unloaded;

		public static void OnLoading() {
			LoadingEventHandler handler = Loading;
			if (handler != null)
				handler(new LoadingEventArgs());
		}
		public static void OnLoaded() {
			LoadedEventHandler handler = Loaded;
			if (handler != null)
				handler(new LoadedEventArgs());
		}
		public static void OnUnloading() {
			UnloadingEventHandler handler = Unloading;
			if (handler != null)
				handler(new UnloadingEventArgs());
		}
		public static void OnUnloaded() {
			UnloadedEventHandler handler = Unloaded;
			if (handler != null)
				handler(new UnloadedEventArgs());
		}
	}

	/// <summary>
	/// The loader's own version, which profiles are kept against.
	/// </summary>
	static class AssemblyInfo {
		public static string Version {
			get { return typeof(AssemblyInfo).Assembly.GetName().Version.ToString(); }
		}
	}
}
