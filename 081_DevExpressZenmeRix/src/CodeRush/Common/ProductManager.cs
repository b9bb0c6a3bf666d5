namespace DevExpress.CodeRush.Common {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;

	/// <summary>
	/// Identifiers of the products that product modules register with ProductManager.
	/// </summary>
	public static class ProductIds {
		public static readonly Guid RefactorForCSharp = new Guid("5d0c4c38-8f7b-4a55-9d8e-2f3b6a1c7e41");
	}

	/// <summary>
	/// One product: its module names the plug-in files and the features that belong to it, and so
	/// need its licence.
	/// </summary>
	public abstract class ProductModule {
		readonly List<string> _PlugIns = new List<string>();
		readonly List<string> _RestrictedFeatures = new List<string>();

		protected ProductModule() {
			BuildDefenition();
		}
		protected abstract void BuildDefenition();
		protected void DefinePlugIn(string fileName) {
			_PlugIns.Add(fileName);
		}
		protected void DefineRestrictedFeature(string name) {
			_RestrictedFeatures.Add(name);
		}
		/// <summary>
		/// Whether the plug-in file or the feature is this product's.
		/// </summary>
		internal bool Owns(string plugInFileName, string featureName) {
			foreach (string plugIn in _PlugIns)
				if (string.Equals(plugIn, plugInFileName, StringComparison.OrdinalIgnoreCase))
					return true;
			return featureName != null && _RestrictedFeatures.Contains(featureName);
		}
		public abstract Guid ID { get; }
		public abstract string Name { get; }
	}

	/// <summary>
	/// The version of the engine, as its assembly states it.
	/// </summary>
	public static class ZenmeRixProductModule {
		static readonly System.Version _Version = typeof(ZenmeRixProductModule).Assembly.GetName().Version;

		public static int Major { get { return _Version.Major; } }
		public static int Minor { get { return _Version.Minor; } }
		public static int Build { get { return _Version.Build; } }
		public static int Revision { get { return _Version.Revision; } }
	}

	/// <summary>
	/// Keeps the products whose modules the loader has loaded. A product counts as loaded only
	/// once its module is registered here; until then every query answers false.
	/// </summary>
	public static class ProductManager {
		static readonly List<Guid> _LoadedProducts = new List<Guid>();
		static readonly Dictionary<Type, ProductModule> _Modules = new Dictionary<Type, ProductModule>();
		static readonly HashSet<Assembly> _ScannedAssemblies = new HashSet<Assembly>();

		public static bool IsProductLoaded(Guid productId) {
			lock(_LoadedProducts)
				return _LoadedProducts.Contains(productId);
		}

		/// <summary>
		/// A module of every product whose module assembly is loaded in this domain; each assembly
		/// is searched once.
		/// </summary>
		public static ProductModule[] ProductModules {
			get {
				lock(_Modules) {
					foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
						if (!_ScannedAssemblies.Add(assembly))
							continue;
						Type[] types;
						try {
							types = assembly.GetTypes();
						}
						catch (ReflectionTypeLoadException e) {
							types = e.Types;
						}
						foreach (Type type in types)
							if (type != null && !type.IsAbstract && IsProductModule(type) && !_Modules.ContainsKey(type))
								_Modules[type] = (ProductModule)Activator.CreateInstance(type, true);
					}
					return new List<ProductModule>(_Modules.Values).ToArray();
				}
			}
		}

		// A type whose fields' types can't be loaded (such as the IDE's WPF types where there is
		// no WPF) is no product module.
		static bool IsProductModule(Type type) {
			try {
				return typeof(ProductModule).IsAssignableFrom(type);
			}
			catch (TypeLoadException) {
				return false;
			}
		}

		/// <summary>
		/// The engine alone has no product commands to offer: its menu hides until a product
		/// module is present.
		/// </summary>
		public static bool HidesMenu {
			get { return ProductModules.Length == 0; }
		}

		/// <summary>
		/// Whether an action or plug-in extension may load. One that no product claims belongs to
		/// the engine and loads. One that a product claims (the calling assembly, else the
		/// extension's own, is a plug-in file of the product, or its name is one of the product's
		/// restricted features) needs that product's licence. The licence is decided by the
		/// product's licence provider, which is not in this tree (no licence server or key can be
		/// had here): a claimed extension is always refused.
		/// </summary>
		public static bool CanLoadExtension(Assembly callingAssembly, object extension, string name) {
			Assembly assembly = callingAssembly ?? (extension != null ? extension.GetType().Assembly : null);
			string fileName = assembly == null || assembly.IsDynamic ? null : Path.GetFileName(assembly.Location);
			foreach (ProductModule module in ProductModules)
				if (module.Owns(fileName, name))
					return false;
			return true;
		}
	}
}
