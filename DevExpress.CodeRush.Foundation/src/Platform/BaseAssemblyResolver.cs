using System;
using System.IO;
using System.Reflection;

namespace DevExpress.CodeRush.Platform {
	/// <summary>
	/// Loads the assemblies a derived resolver accepts from its folder when the runtime can't find
	/// them: a file named after the assembly (.dll) there. Start hooks it to the application
	/// domain, Stop unhooks it.
	/// </summary>
	public abstract class BaseAssemblyResolver {
		readonly string folder;
		bool started;

		protected BaseAssemblyResolver(string folder) {
			this.folder = folder;
		}

		protected abstract bool CanResolveAssembly(string assemblyName);

		public void Start() {
			if (started)
				return;
			started = true;
			AppDomain.CurrentDomain.AssemblyResolve += ehAssemblyResolve;
		}
		public void Stop() {
			if (!started)
				return;
			started = false;
			AppDomain.CurrentDomain.AssemblyResolve -= ehAssemblyResolve;
		}

		Assembly ehAssemblyResolve(object sender, ResolveEventArgs args) {
			string name = new AssemblyName(args.Name).Name;
			if (string.IsNullOrEmpty(folder) || !CanResolveAssembly(name))
				return null;
			string path = Path.Combine(folder, name + ".dll");
			if (!File.Exists(path))
				return null;
			return Assembly.LoadFrom(path);
		}
	}
}
