using System;

namespace DevExpress.ZenmeRix.Loader {
	/// <summary>
	/// The platform's connection to the IDE: ZenmeRixLoader reports each step of loading and
	/// unloading here, and the package that started the loader listens.
	/// </summary>
	public static class Connect {
		public static event EventHandler Loading;
		public static event EventHandler Loaded;
		public static event EventHandler Unloading;
		public static event EventHandler Unloaded;

		static void Raise(EventHandler handler) {
			if (handler != null)
				handler(null, EventArgs.Empty);
		}
		public static void OnLoading() {
			Raise(Loading);
		}
		public static void OnLoaded() {
			Raise(Loaded);
		}
		public static void OnUnloading() {
			Raise(Unloading);
		}
		public static void OnUnloaded() {
			Raise(Unloaded);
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
