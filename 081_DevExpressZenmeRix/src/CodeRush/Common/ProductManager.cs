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
		public static readonly Guid Refactor = new Guid("9a3f6d21-5c7e-4b08-8e14-3d2a7f6c9b52");
		public static readonly Guid RefactorForVB = new Guid("3ca88ed8-fba7-44dc-8aa5-247e06d6c8be");
		public static readonly Guid RefactorForCPP = new Guid("def53d29-3fe7-4174-8564-2afa248c7b77");
		public static readonly Guid RefactorForAsp = new Guid("1fb809c8-fb03-448d-b4db-10b737cd3067");
		public static readonly Guid CodeRush = new Guid("c41e8b73-2d96-4f5a-b0c7-7e5d1a3f8264");
		/// <summary>The engine itself, which is always installed.</summary>
		public static readonly Guid ZenmeRix = new Guid("0b7e0d8e-3c2a-4f0e-9a51-6d1f2c4b8a10");
		/// <summary>Whether the id is one of the IDE products (not the engine).</summary>
		public static bool IsIDEProductID(Guid id) {
			return id == CodeRush || id == Refactor || id == RefactorForCSharp;
		}
	}

	/// <summary>
	/// Messages the licensing tool is started with.
	/// </summary>
	public enum DxLicensingMessages {
		codeRushV3GlobalLicenseRequired = 1
	}

	/// <summary>
	/// The kind of a product module: a product of its own, or one that works through the IDE's code model.
	/// </summary>
	public enum ModuleTypes {
		Standard,
		VisualStudioCode
	}

	/// <summary>
	/// An installed product: the engine, or a product whose module is loaded.
	/// </summary>
	public class ZenmeRixProduct {
		public ZenmeRixProduct(Guid id, string name) {
			ID = id;
			Name = name;
			Version = new Version(ZenmeRixProductModule.Major, ZenmeRixProductModule.Minor, ZenmeRixProductModule.Build, ZenmeRixProductModule.Revision);
			ReadCopyright(typeof(ZenmeRixProduct).Assembly);
			Title = name;
			Description = string.Empty;
			ProductDocumentation = name;
		}
		/// <summary>
		/// A product of a loaded module: its licence is its licence provider's to grant, which is not
		/// in this tree, so the product is unlicensed and counts as a trial within its module's dates.
		/// </summary>
		public ZenmeRixProduct(ProductModule module) : this(module.ID, module.Name) {
			IsTrial = true;
			ExpirationDate = module.ExpirationDate;
			Version = module.Version;
			ReadCopyright(module.GetType().Assembly);
			Title = module.Title;
			Description = module.Description;
			ProductDocumentation = module.ProductDocumentation;
		}
		/// <summary>The copyright and trademark lines the product's assembly states.</summary>
		void ReadCopyright(Assembly assembly) {
			AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
			AssemblyTrademarkAttribute trademark = (AssemblyTrademarkAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTrademarkAttribute));
			Copyright1 = copyright == null ? string.Empty : copyright.Copyright;
			Copyright2 = trademark == null ? string.Empty : trademark.Trademark;
		}
		public Guid ID { get; private set; }
		public string Name { get; private set; }
		public bool IsTrial { get; private set; }
		public DateTime ExpirationDate { get; private set; }
		public bool Expires { get { return ExpirationDate != DateTime.MinValue; } }
		public Version Version { get; private set; }
		public string Copyright1 { get; private set; }
		public string Copyright2 { get; private set; }
		public string Title { get; private set; }
		public string Description { get; private set; }
		/// <summary>The name of the product's documentation folder.</summary>
		public string ProductDocumentation { get; private set; }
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
		/// <summary>The product's image (its module's resource); none unless the module has one.</summary>
		public virtual System.Drawing.Image GetImage() { return null; }
		/// <summary>The product's name in paths and settings.</summary>
		public virtual string InternalName { get { return Name; } }
		public virtual string Title { get { return Name; } }
		public virtual string Description { get { return string.Empty; } }
		/// <summary>The product's version: its module assembly's.</summary>
		public virtual Version Version {
			get {
				System.Version version = GetType().Assembly.GetName().Version;
				return new Version(version.Major, version.Minor, version.Build, version.Revision);
			}
		}
		/// <summary>The oldest engine the product runs on; any, unless the module names one.</summary>
		public virtual Version MinimumEngineVersion { get { return new Version(0, 0, 0, 0); } }
		public virtual ModuleTypes ModuleType { get { return ModuleTypes.Standard; } }
		/// <summary>The languages the product works in ("All" for every one).</summary>
		public virtual string[] SupportedLanguages { get { return new string[] { "All" }; } }
		/// <summary>The name of the product's documentation; its own name unless the module names another.</summary>
		public virtual string ProductDocumentation { get { return InternalName; } }
		/// <summary>
		/// The evaluation period a module states; none (MinValue) unless the module gives one.
		/// </summary>
		public virtual DateTime StartDate { get { return DateTime.MinValue; } }
		public virtual DateTime ExpirationDate { get { return DateTime.MinValue; } }
		public bool Expires { get { return ExpirationDate != DateTime.MinValue; } }
		public virtual string UpdateURL { get { return string.Empty; } }
		public string GetUpdateUrl() {
			return UpdateURL;
		}
		public string GetUpdateUrlText() {
			return string.IsNullOrEmpty(UpdateURL) ? string.Empty : "Order " + Name;
		}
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

		/// <summary>
		/// Whether a loaded product works in the language (its module lists it, or "All").
		/// </summary>
		public static bool SupportsLanguage(string language) {
			foreach (ProductModule module in ProductModules)
				if (IsProductLoaded(module.ID))
					foreach (string supported in module.SupportedLanguages)
						if (string.Equals(supported, "All", StringComparison.OrdinalIgnoreCase) || string.Equals(supported, language, StringComparison.OrdinalIgnoreCase))
							return true;
			return false;
		}
		/// <summary>
		/// Whether a feature works in the language: a feature that a product restricts, when that
		/// product is loaded and lists the language (or "All"); any other feature is the engine's,
		/// which works in every language.
		/// </summary>
		public static bool IsLanguageSupported(string featureName, string language) {
			foreach (ProductModule module in ProductModules)
				if (module.Owns(null, featureName)) {
					if (!IsProductLoaded(module.ID))
						return false;
					foreach (string supported in module.SupportedLanguages)
						if (string.Equals(supported, "All", StringComparison.OrdinalIgnoreCase) || string.Equals(supported, language, StringComparison.OrdinalIgnoreCase))
							return true;
					return false;
				}
			return true;
		}
		/// <summary>
		/// Whether the engine runs without a product's licence, so that only its own features are
		/// open. The products' licence provider is not in this tree and grants none: restricted.
		/// </summary>
		public static bool RestrictedMode {
			get { return true; }
		}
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
							if (IsProductModuleType(type) && !_Modules.ContainsKey(type))
								_Modules[type] = (ProductModule)Activator.CreateInstance(type, true);
					}
					return new List<ProductModule>(_Modules.Values).ToArray();
				}
			}
		}

		/// <summary>
		/// A type of an assembly whose own references can't all be loaded here (the IDE's UI
		/// assemblies) may fail to load: such a type is no product module.
		/// </summary>
		static bool IsProductModuleType(Type type) {
			try {
				return type != null && !type.IsAbstract && typeof(ProductModule).IsAssignableFrom(type);
			}
			catch (TypeLoadException) {
				return false;
			}
			catch (IOException) {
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
		public static bool CanLoadExtension(string name, string productModuleKey) {
			if (!string.IsNullOrEmpty(productModuleKey))
				return false;
			foreach (ProductModule module in ProductModules)
				if (module.Owns(null, name))
					return false;
			return true;
		}
		/// <summary>
		/// Registers the products whose modules are loaded as installed.
		/// </summary>
		public static void Initialize() {
			foreach (ProductModule module in ProductModules)
				lock(_LoadedProducts)
					if (!_LoadedProducts.Contains(module.ID))
						_LoadedProducts.Add(module.ID);
		}
		/// <summary>
		/// Forgets the installed products and modules; the loader calls it when it unloads.
		/// </summary>
		public static void ClearStaticCollections() {
			lock(_LoadedProducts)
				_LoadedProducts.Clear();
			lock(_Modules) {
				_Modules.Clear();
				_ScannedAssemblies.Clear();
			}
		}
		/// <summary>
		/// The engine and every installed product.
		/// </summary>
		public static ZenmeRixProduct[] Products {
			get {
				List<ZenmeRixProduct> products = new List<ZenmeRixProduct>();
				products.Add(new ZenmeRixProduct(ProductIds.ZenmeRix, "ZenmeRix"));
				foreach (ProductModule module in ProductModules)
					if (IsProductLoaded(module.ID))
						products.Add(new ZenmeRixProduct(module));
				return products.ToArray();
			}
		}
		/// <summary>
		/// The installed products that are evaluated, not licensed.
		/// </summary>
		public static ZenmeRixProduct[] TrialProducts {
			get { return Array.FindAll(Products, product => product.IsTrial); }
		}
		/// <summary>
		/// Whether the assembly carries a strong name (product modules are signed).
		/// </summary>
		public static bool IsSignedPlugIn(Assembly assembly) {
			if (assembly == null)
				return false;
			byte[] token = assembly.GetName().GetPublicKeyToken();
			return token != null && token.Length > 0;
		}
		/// <summary>
		/// The module of the product that claims the plug-in file, or null.
		/// </summary>
		public static ProductModule GetProductModule(string fullPath) {
			string fileName = Path.GetFileName(fullPath);
			foreach (ProductModule module in ProductModules)
				if (module.Owns(fileName, null))
					return module;
			return null;
		}
		/// <summary>
		/// The name of the product module that claims the assembly, or an empty string.
		/// </summary>
		public static string GetProductModuleKey(Assembly assembly) {
			if (assembly == null || assembly.IsDynamic || string.IsNullOrEmpty(assembly.Location))
				return string.Empty;
			ProductModule module = GetProductModule(assembly.Location);
			return module == null ? string.Empty : module.Name;
		}
		/// <summary>
		/// A plug-in file that a product claims needs that product's licence, which is not in this
		/// tree: it is refused, as CanLoadExtension refuses a claimed extension.
		/// </summary>
		public static bool CanLoadPlugIn(Assembly assembly, string path) {
			return GetProductModule(path) == null;
		}
		/// <summary>
		/// A file a product claims has no evaluation period here (its licence provider is not in
		/// this tree) and counts as expired; a file no product claims isn't evaluated.
		/// </summary>
		public static EvaluationStatus GetEvaluationStatus(string fullPath) {
			return GetProductModule(fullPath) != null ? EvaluationStatus.Expired : EvaluationStatus.NotEvaluated;
		}
		/// <summary>
		/// The status of an evaluation period by today's date; no dates, no evaluation.
		/// </summary>
		public static EvaluationStatus GetEvaluationStatus(DateTime startDate, DateTime expirationDate) {
			if (startDate == DateTime.MinValue && expirationDate == DateTime.MinValue)
				return EvaluationStatus.NotEvaluated;
			DateTime today = DateTime.Today;
			if (startDate != DateTime.MinValue && today < startDate.Date)
				return EvaluationStatus.Future;
			if (expirationDate != DateTime.MinValue && today > expirationDate.Date)
				return EvaluationStatus.Expired;
			return EvaluationStatus.Evaluation;
		}
		/// <summary>
		/// Whether a product's evaluation has an end but no start yet, so the user is asked to
		/// start the trial or register.
		/// </summary>
		public static bool WaitingForTrialDates {
			get {
				foreach (ProductModule module in ProductModules)
					if (module.Expires && module.StartDate == DateTime.MinValue)
						return true;
				return false;
			}
		}
		/// <summary>
		/// After the trial dialog: the modules are read again, so their dates are current.
		/// </summary>
		public static void UpdateEvalDates() {
			lock(_Modules) {
				_Modules.Clear();
				_ScannedAssemblies.Clear();
			}
		}
		public static void UpdateTrialStatus() {
			UpdateEvalDates();
			Initialize();
		}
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
