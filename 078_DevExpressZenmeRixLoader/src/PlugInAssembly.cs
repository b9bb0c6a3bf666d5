/*
 * Represents one plug-in file for the host loader. It finds and loads the assembly, sorts its
 * types into plug-ins, options pages, tool windows and view panes, registers them with the host,
 * and finalizes the created plug-ins on unload. Attribute and assembly-info values are kept in
 * fields that are filled lazily from the loaded assembly or read back from an XML profile written
 * by StoreToXml, and validity flags decide when to recompute them. Load runs the main path: state
 * checks, finding the file, loading it, authorization and restriction checks, a profile refresh
 * when the file changed, the evaluation check, and then the type scan and registration. The shared
 * LoaderEngine is told which assembly is loading, and evaluation results are added to its expired,
 * future and evaluation lists.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;

using DevExpress.ZenmeRix.Win32;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;

using DevExpress.CodeRush.Diagnostics.Loader;

namespace DevExpress.ZenmeRix.Loader
{
	public class PlugInAssembly : IPlugInAssembly, DevExpress.CodeRush.Common.IXmlStorable
	{
        /// <summary>
        /// Short aliases for the PlugInLoadResult values that Load returns, so its early exits read
        /// as named outcomes.
        /// </summary>
        private const PlugInLoadResult ALREADY_LOADED = PlugInLoadResult.AlreadyLoaded;
        private const PlugInLoadResult ALREADY_LOADING = PlugInLoadResult.AlreadyLoading;
        private const PlugInLoadResult DOES_NOT_EXIST = PlugInLoadResult.DoesNotExists;
        private const PlugInLoadResult INVALID_PLUGIN = PlugInLoadResult.InvalidPlugIn;
        private const PlugInLoadResult FAILURE = PlugInLoadResult.Failure;
        private const PlugInLoadResult SUCCESS = PlugInLoadResult.Success;
        private const PlugInLoadResult UNAUTHORIZED = PlugInLoadResult.Unauthorized;
        private const PlugInLoadResult SUCCESS_HAS_RESTRICTIONS = PlugInLoadResult.SuccessHasRestrictions;
        private const PlugInLoadResult FAILURE_HAS_RESTRICTIONS = PlugInLoadResult.FailureHasRestrictions;

        private LoaderEngine _Loader;
		private PlugInAssemblyCollection _Collection;
		/// <summary>
		/// Load ability taken from ZenmeRixAssemblyAttribute. It is not written to the XML profile,
		/// so after a profile-only start it stays Available until the attribute is read from a
		/// loaded assembly.
		/// </summary>
		private LoadAbilityType _AtrLoadAbility = LoadAbilityType.Available;
		/// <summary>
		/// Created lazily by the LoadOptions property. It holds the user's load type and load
		/// ability, which take precedence over the attribute defaults.
		/// </summary>
		private PlugInLoadOptions _LoadOptions;
		/// <summary>
		/// When true, the next Load re-reads file time and size, drops every cached attribute value
		/// and clears demandables, so the profile is rebuilt from the assembly itself. The
		/// file-name constructors set it, and a failed profile read also sets it.
		/// </summary>
		private bool _ProfileOnLoad;
		/// <summary>
		/// The lifecycle state behind Loaded, Loading, Unloaded and Unloading. It changes only
		/// through ChangeState.
		/// </summary>
		private PlugInState _State;

		private EvaluationStatus _EvaluationStatus;
		private DemandableItemTable _DemandableItems;
		private Assembly _Assembly;
		private string _FileName;
		private DateTime _FileLastWriteTime;
		private long _FileSize;
		
		
		/// <summary>
		/// Milliseconds reported by the high-resolution timer around the last assembly load, or the
		/// value restored from the profile.
		/// </summary>
		private double _LoadTime;

		// ZenmeRix.dll assembly attribute cache values.
		private string _Name;
		private string _UpdateLinkText;
		private string _UpdateLinkURL;
		private ZenmeRixAssemblyType _AssemblyType;
		private PlugInLoadType _DefaultLoadType = PlugInLoadType.Active;
		private DateTime _StartDate;
		private DateTime _ExpirationDate;

		// Assembly info cache values.
		private string _AssemblyName;
		private string _AssemblyTitle;
		private string _AssemblyDescription;
		private string _AssemblyProduct;
		private string _AssemblyCompany;
		private string _AssemblyCopyright;
		private string _AssemblyTrademark;
		private string _AssemblyCulture;
		private string _AssemblyVersion;

		/// <summary>
		/// The cached evaluation status counts as valid only once an assembly is loaded, so a
		/// profile-only instance asks ProductManager again on every read.
		/// </summary>
		private bool _EvaluationStatusValid;
		/// <summary>
		/// Set once the ZenmeRix attribute fields hold real values, either computed from the
		/// assembly or read from XML.
		/// </summary>
		private bool _ZenmeRixAssemblyFieldsValid;
		/// <summary>
		/// Distinguishes values computed from the loaded assembly from values read from XML. While
		/// it is false and an assembly is present, the attribute getters recompute.
		/// </summary>
		private bool _CalculatedAfterLoad;
		/// <summary>
		/// Guards the nine assembly-info fields. CalculateAssemblyFields sets it only when an
		/// assembly was present.
		/// </summary>
		private bool _AssemblyFieldsValid;

		// IPlugIn files
		private Type[] _PlugInTypes = new Type[0];
		private Type[] _OptionsPageTypes = new Type[0];
		private Type[] _ToolWindowTypes = new Type[0];
		/// <summary>
		/// Instances created by RegisterPlugIns. A type whose constructor throws is left out, so
		/// this can be shorter than _PlugInTypes.
		/// </summary>
		private IPlugIn[] _PlugIns = new IPlugIn[0];

		// ViewPane support
		private Type[] _ViewPaneTypes = new Type[0];

        private string _ProductModuleKey;
        private bool _HasZenmeRixAssemblyAttribute;

        private VisualStudioVersionRestrictionAttribute _VersionRestriction;
        private ZenmeRixProductRestrictionAttribute[] _ProductRestrictions;
        private bool _HasRestrictions;
        /// <summary>
        /// RegisterDemandableProxy computes its value once and then keeps it behind this flag.
        /// </summary>
        private bool _RegisterProxyKnown = false;
        private bool _RegisterDemandables = true;
        private bool _RegisterDemandableProxy;
		/// <summary>
		/// Set by ReLoadSomeOptions when the load type switches to StartUp, and otherwise set by
		/// the collection through the property.
		/// </summary>
		private bool _FreshInCollection;
		/// <summary>
		/// Snapshot of ExistsOnDisk taken when the profile entry is read, in SetEventListener.
		/// </summary>
		private bool _ExistOnStartUp;
		private string _ShortFileName;
        /// <summary>
        /// Set once a load fails with BadImageFormatException. Later LoadAssembly calls then return
        /// Failure at once instead of trying the file again.
        /// </summary>
        private bool _TargetFramworkMismatch;


        /// <summary>
        /// Base constructor used by the other loader-based constructors. It only stores the
        /// required loader.
        /// </summary>
        public PlugInAssembly(LoaderEngine loader)
		{
			if (loader == null) 
				throw new ArgumentNullException("loader");
            _Loader = loader;
		}

		/// <summary>
		/// Validates the path and marks the instance for profiling, so its first Load takes every
		/// value from the file. No loader is stored by this overload.
		/// </summary>
		public PlugInAssembly(string fileName)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");
			if (fileName.Length == 0)
				throw new ArgumentException("fileName cannot be empty.", "fileName");

			_FileName = fileName;
			SetShortFileName(_FileName);
			_ProfileOnLoad = true;
		}

		/// <summary>
		/// Builds the instance from one &lt;plugin&gt; element of a stored profile. _ProfileOnLoad
		/// stays false unless reading that element fails.
		/// </summary>
		public PlugInAssembly(LoaderEngine loader, XmlReader reader, string version, PlugInAssemblyCollection ownerCollection) : this(loader)
		{
			LoadFromXml(reader, version, ownerCollection);
		}
		
		/// <summary>
		/// Same checks as the file-name constructor, plus the loader reference that Load,
		/// LoadAssembly and the evaluation lists depend on.
		/// </summary>
		public PlugInAssembly(LoaderEngine loader, string fileName) : this(loader)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");
			if (fileName.Length == 0)
				throw new ArgumentException("fileName cannot be empty.", "fileName");

			_FileName = fileName;
			SetShortFileName(_FileName);
			_ProfileOnLoad = true;
		}

		#region Private IPlugIn Detection methods
		/// <summary>
		/// Matches the interface by full name with case ignored, through Type.GetInterface, so a
		/// same-named interface also counts.
		/// </summary>
		private bool ImplementsInterface(Type type, Type interfaceType)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (interfaceType == null)
				throw new ArgumentNullException("interfaceType");

			Type implementingType = type.GetInterface(interfaceType.FullName, true);
			return implementingType != null;
		}

		private bool HasPublicStaticMethod(Type type, string methodName)
		{
			// DeclaredOnly means a static method inherited from a base class does not count, so
			// every options page must declare both methods itself.
			MemberInfo mi = type.GetMethod(methodName, BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public);
			return mi != null;
		}

		private object GetCustomAttribute(Type attributeType)
		{
			return GetCustomAttribute(_Assembly, attributeType);
		}

		/// <summary>
		/// Returns only the first match, with inheritance ignored. It returns null when the
		/// assembly or the type is null.
		/// </summary>
		private object GetCustomAttribute(Assembly assembly, Type attributeType)
		{
			if (assembly == null || attributeType == null)
				return null;
			object[] attributes = assembly.GetCustomAttributes(attributeType, false);
			if (attributes == null || attributes.Length == 0)
				return null;
            return attributes[0];
		}

		private object[] GetCustomAttributes(Type attributeType)
		{
			return GetCustomAttributes(_Assembly, attributeType);
		}

		/// <summary>
		/// Returns an empty object array rather than null on a missing assembly or no matches.
		/// Callers that cast the result with "as" to a typed array then get null, which the null
		/// checks accept.
		/// </summary>
		private object[] GetCustomAttributes(Assembly assembly, Type attributeType)
		{
			if (assembly == null || attributeType == null)
				return new object[0];
			object[] attributes = assembly.GetCustomAttributes(attributeType, false);
			if (attributes == null || attributes.Length == 0)
				return new object[0];
			return attributes;
		}

		/// <summary>
		/// Only concrete subclasses of ViewPaneBase qualify, because the host has to be able to
		/// create them.
		/// </summary>
		private bool IsViewPane(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (type.IsAbstract)
				return false;
			if (!type.IsSubclassOf(typeof(ViewPaneBase)))
				return false;
			return true;
		}

		/// <summary>
		/// An options page must be concrete, derive from OptionsPage and declare public static
		/// GetCategory and GetPageName. A type without them is not treated as an options page and
		/// can still be classified further down in LoadTypes.
		/// </summary>
		private bool IsOptionsPage(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (type.IsAbstract)
				return false;
			if (!type.IsSubclassOf(typeof(OptionsPage)))
				return false;
			if (!HasPublicStaticMethod(type, "GetCategory"))
				return false;
			if (!HasPublicStaticMethod(type, "GetPageName"))
				return false;
			return true;
		}

		private bool IsStandardPlugIn(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (type.IsAbstract)
				return false;
			if (!ImplementsInterface(type, typeof(IPlugIn)))
				return false;
			return true;
		}

		private bool IsToolWindowPlugIn(Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (type.IsAbstract)
				return false;
			if (!ImplementsInterface(type, typeof(IToolWindowPlugIn)))
				return false;
			return true;
		}
		#endregion

		#region Private Utility methods
		/// <summary>
		/// Copies the list into a typed array for the type fields. The lists filled in LoadTypes
		/// hold only Type objects, so CopyTo succeeds.
		/// </summary>
		private Type[] ArrayListToTypeArray(ArrayList list)
		{
			if (list == null)
				throw new ArgumentNullException("list");

			Type[] types = new Type[list.Count];
			list.CopyTo(types);

			return types;
		}
		#endregion

		#region Private Assembly Interrogation methods
        private bool CalculateZenmeRixAssemblyFields()
        {
            // Starts from defaults so an assembly without either attribute still gets a name from
            // its file. For example, a file at plugins\Foo.dll gets the name Foo, an empty link,
            // type None and Active loading.
            _Name = Path.GetFileNameWithoutExtension(_FileName);
            _UpdateLinkText = string.Empty;
            _UpdateLinkURL = string.Empty;
            _AssemblyType = ZenmeRixAssemblyType.None;
            _StartDate = DateTime.MinValue;
            _ExpirationDate = DateTime.MinValue;
            _DefaultLoadType = PlugInLoadType.Active;

            // With no assembly the defaults stay in place but the valid flag is not set, so
            // callers such as StoreToXml see false and the next getter call tries again.
            if (_Assembly == null)
                return false;

            try
            {
                if (_Assembly.IsDefined(typeof(ZenmeRixAssemblyAttribute), false))
                {
                    ZenmeRixAssemblyAttribute zenmerixAssemblyAttribute = GetCustomAttribute(typeof(ZenmeRixAssemblyAttribute)) as ZenmeRixAssemblyAttribute;
                    if (zenmerixAssemblyAttribute == null)
                        return false;

                    _Name = zenmerixAssemblyAttribute.Name;
                    _UpdateLinkText = zenmerixAssemblyAttribute.UpdateLinkText;
                    _UpdateLinkURL = zenmerixAssemblyAttribute.UpdateURL;
                    _AssemblyType = zenmerixAssemblyAttribute.Type;
                    _StartDate = zenmerixAssemblyAttribute.StartDate;
                    _ExpirationDate = zenmerixAssemblyAttribute.ExpirationDate;
                    _DefaultLoadType = zenmerixAssemblyAttribute.DefaultLoadType;
                    // Equilibrium is not kept as a default. It resolves to Active here, and
                    // ActiveLoadType applies the same mapping.
                    if (_DefaultLoadType == PlugInLoadType.Equilibrium)
                        _DefaultLoadType = PlugInLoadType.Active;

                    _AtrLoadAbility = zenmerixAssemblyAttribute.LoadAbility;
                }
                else if (_Assembly.IsDefined(typeof(CodeRushAssemblyAttribute), false)) // Allow CodeRush assemblies to be read from CodeRush
                {
                    // CodeRush attributes supply the same fields except the default load type and
                    // load ability, which keep their defaults.
                    CodeRushAssemblyAttribute codeRushAssemblyAttribute = GetCustomAttribute(typeof(CodeRushAssemblyAttribute)) as CodeRushAssemblyAttribute;
                    if (codeRushAssemblyAttribute == null)
                        return true;

                    _Name = codeRushAssemblyAttribute.Name;
                    _UpdateLinkText = codeRushAssemblyAttribute.UpdateLinkText;
                    _UpdateLinkURL = codeRushAssemblyAttribute.UpdateURL;
                    _AssemblyType = codeRushAssemblyAttribute.AssemblyType;
                    _StartDate = codeRushAssemblyAttribute.StartDate;
                    _ExpirationDate = codeRushAssemblyAttribute.ExpirationDate;
                }

                // A signed module that expires overrides the attribute dates and link, so
                // evaluation periods come from the product manager rather than the attribute.
                ProductModule module = GetProductModule();
                if (module != null && module.Expires)
                {
                    _StartDate = module.StartDate;
                    _ExpirationDate = module.ExpirationDate;
                    _UpdateLinkURL = module.GetUpdateUrl();
                    _UpdateLinkText = module.GetUpdateUrlText();
                }
                // Ensure the _UpdateLinkURL is not empty
                // Handles third part plupgins that do not have an attribute
                if (string.IsNullOrEmpty(_UpdateLinkURL))
                    _UpdateLinkURL = STR_UpdateURL;
                
                // Ensure the _UpdateLinkURL is not empty
                // Handles third part plupgins that have an attribute, but lacking an updtae link.  Was causing null log messages.
                if (string.IsNullOrEmpty(_UpdateLinkText))
                    _UpdateLinkText = STR_Order;
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
                return false;
            }

            // Both flags are set only after a successful pass. An exception leaves them false, so
            // the next getter call retries.
            _CalculatedAfterLoad = true;
            _ZenmeRixAssemblyFieldsValid = true;
            return true;
        }

        const string STR_UpdateURL = "https://updates.example";
        const string STR_Order = "Update";

        /// <summary>
        /// Resets every field to empty first, so a missing attribute reads as empty rather than
        /// keeping a stale value from an earlier assembly.
        /// </summary>
        private void CalculateAssemblyFields()
        {
            _AssemblyName = string.Empty;
            _AssemblyTitle = string.Empty;
            _AssemblyDescription = string.Empty;
            _AssemblyProduct = string.Empty;
            _AssemblyCompany = string.Empty;
            _AssemblyCopyright = string.Empty;
            _AssemblyTrademark = string.Empty;
            _AssemblyCulture = string.Empty;
            _AssemblyVersion = string.Empty;

            if (_Assembly == null)
                return;

            _AssemblyName = _Assembly.GetName().Name;
            AssemblyTitleAttribute titleAttribute = GetCustomAttribute(typeof(AssemblyTitleAttribute)) as AssemblyTitleAttribute;
            if (titleAttribute != null)
                _AssemblyTitle = titleAttribute.Title;
            AssemblyDescriptionAttribute descriptionAttribute = GetCustomAttribute(typeof(AssemblyDescriptionAttribute)) as AssemblyDescriptionAttribute;
            if (descriptionAttribute != null)
                _AssemblyDescription = descriptionAttribute.Description;
            AssemblyProductAttribute productAttribute = GetCustomAttribute(typeof(AssemblyProductAttribute)) as AssemblyProductAttribute;
            if (productAttribute != null)
                _AssemblyProduct = productAttribute.Product;
            AssemblyCompanyAttribute companyAttribute = GetCustomAttribute(typeof(AssemblyCompanyAttribute)) as AssemblyCompanyAttribute;
            if (companyAttribute != null)
                _AssemblyCompany = companyAttribute.Company;
            AssemblyCopyrightAttribute copyrightAttribute = GetCustomAttribute(typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute;
            if (copyrightAttribute != null)
                _AssemblyCopyright = copyrightAttribute.Copyright;
            AssemblyTrademarkAttribute trademarkAttribute = GetCustomAttribute(typeof(AssemblyTrademarkAttribute)) as AssemblyTrademarkAttribute;
            if (trademarkAttribute != null)
                _AssemblyTrademark = trademarkAttribute.Trademark;
            // The culture's display name, so a neutral assembly reports the invariant culture's
            // name rather than an empty string.
            _AssemblyCulture = _Assembly.GetName().CultureInfo.DisplayName;
            _AssemblyVersion = _Assembly.GetName().Version.ToString();

            _AssemblyFieldsValid = true;
        }

        /// <summary>
        /// Builds nine "Label: value" lines. Each property reads through the lazy cache, so calling
        /// this can trigger CalculateAssemblyFields.
        /// </summary>
        private string[] GetAssemblyInfo()
        {
            string[] descriptors = new string[9];

            descriptors[0] = "Name: " + AssemblyName;
            descriptors[1] = "Title: " + AssemblyTitle;
            descriptors[2] = "Description: " + AssemblyDescription;
            descriptors[3] = "Product: " + AssemblyProduct;
            descriptors[4] = "Company: " + AssemblyCompany;
            descriptors[5] = "Copyright: " + AssemblyCopyright;
            descriptors[6] = "Trademark: " + AssemblyTrademark;
            descriptors[7] = "Culture: " + AssemblyCulture;
            descriptors[8] = "Version: " + AssemblyVersion;

            return descriptors;
        }

		/// <summary>
		/// A failure is logged per type and the loop moves on, so one bad options page does not
		/// stop the rest from registering.
		/// </summary>
		private void RegisterOptionsPages()
		{
			for (int i = 0; i < _OptionsPageTypes.Length; i++)
			{
				Type type = _OptionsPageTypes[i];
				try
				{
					DevExpress.CodeRush.Core.CodeRush.Options.Register(type);
				}
                catch (Exception ex)
				{
					Log.SendException(string.Format("Exception raised while registering options page: {0}", type.Name), ex);
				}
				LogBase<Log>.SendMsg(ImageTypeClass.Options, "Options page registered: {0}", type.Name);
			}
		}

		private void RegisterToolWindows()
		{
			for (int i = 0; i < _ToolWindowTypes.Length; i++)
			{
				Type type = _ToolWindowTypes[i];
				try
				{
					DevExpress.CodeRush.Core.CodeRush.ToolWindows.Register(type);
				}
				catch (Exception ex)
				{
					Log.SendException(string.Format("Exception raised while registering tool window: {0}", type.Name), ex);
				}
				LogBase<Log>.SendMsg(ImageTypeClass.Window, "Tool window registered: {0}", type.Name);
			}
		}

		/// <summary>
		/// Creates each plug-in through its parameterless constructor. Instances are collected
		/// first and copied into _PlugIns at the end, so the array only ever holds successfully
		/// created plug-ins.
		/// </summary>
		private void RegisterPlugIns()
		{
			ArrayList createdPlugIns = new ArrayList();
			for (int i = 0; i < _PlugInTypes.Length; i++)
			{
				Type type = _PlugInTypes[i];
				try
				{
					createdPlugIns.Add((IPlugIn)Activator.CreateInstance(type));
				}
				catch (Exception ex)
				{
					Log.SendException(string.Format("Exception raised while registering plug-in: {0}", type.Name), ex);
				}
				LogBase<Log>.SendMsg(ImageTypeClass.PlugIn, "Plug-in registered: {0}", type.Name);
			}

			_PlugIns = new IPlugIn[createdPlugIns.Count];
			createdPlugIns.CopyTo(_PlugIns);
		}

		private void RegisterViewPanes()
		{
			for (int i = 0; i < _ViewPaneTypes.Length; i++)
			{
				Type type = _ViewPaneTypes[i];
				try
				{
					DevExpress.CodeRush.Core.CodeRush.ViewPane.Register(type);
				}
				catch (Exception ex)
				{
					Log.SendException(string.Format("Exception raised while registering ViewPane: {0}", type.Name), ex);
				}
				LogBase<Log>.SendMsg(ImageTypeClass.Note, "ViewPane registered: {0}", type.Name);
			}
		}

		/// <summary>
		/// Registers view panes, then options pages, then tool windows, and creates plug-in
		/// instances last, after the other kinds are registered with the host.
		/// </summary>
		private void RegisterAll()
		{
			RegisterViewPanes();
			RegisterOptionsPages();
			RegisterToolWindows();
			RegisterPlugIns();
		}

		/// <summary>
		/// Each call records the assembly in the loader's matching list as a side effect. Expired
		/// and future assemblies are refused, while evaluation assemblies are recorded and still
		/// allowed to load.
		/// </summary>
		bool IsLoadablePlugIn()
		{
			switch (EvaluationStatus)
			{
				case EvaluationStatus.Expired:
					_Loader.ExpiredAssemblies.Add(this);
					return false;
				case EvaluationStatus.Future:
					_Loader.FutureAssemblies.Add(this);
					return false;
				case EvaluationStatus.Evaluation:
					_Loader.EvaluationAssemblies.Add(this);
					break;
			}
			return true;
		}

		private bool IsPlugIn()
		{
			// Only Universal and StandardOrIDE assembly types are accepted. None, which is the
			// value for an assembly without attributes, fails this test.
			return AssemblyType == ZenmeRixAssemblyType.Universal || AssemblyType == ZenmeRixAssemblyType.StandardOrIDE;
		}

        /// <summary>
        /// Returns a module only for a signed plug-in whose file can be found, since ProductManager
        /// looks the module up by full path.
        /// </summary>
        private ProductModule GetProductModule()
        {
            if (!ProductManager.IsSignedPlugIn(_Assembly))
                return null;
            string fullPath;
            if (!LoaderEngine.FindPlugIn(_FileName, out fullPath))
                return null;
            return ProductManager.GetProductModule(fullPath);
        }

		private EvaluationStatus GetEvaluationStatus()
		{
            // A product module key is used only when the file can be found. Otherwise an assembly
            // with a ZenmeRix or CodeRush attribute falls back to the attribute dates, and one with
            // neither is Unknown.
            bool productAttribute = !string.IsNullOrEmpty(ProductModuleKey);
            if (productAttribute)
            {
                string fullPath;
                if (!LoaderEngine.FindPlugIn(_FileName, out fullPath))
                    productAttribute = false;
            }

            if (productAttribute)
            {
                string fullPath;
                LoaderEngine.FindPlugIn(_FileName, out fullPath);
                return ProductManager.GetEvaluationStatus(fullPath);
            }
            else if (!HasZenmeRixAssemblyAttribute)
            {
                return DevExpress.CodeRush.Common.EvaluationStatus.Unknown;
            }
            
            return ProductManager.GetEvaluationStatus(StartDate, ExpirationDate);
        }

		// The types that load: where some types of the assembly can't (their base is in an assembly this runtime
		// lacks), the others are still looked at.
		private Type[] GetLoadableTypes()
		{
			try
			{
				return _Assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				Log.SendException("Some types could not be loaded", ex);
				// The types that fail to load appear as null entries in
				// ReflectionTypeLoadException.Types and are dropped here.
				return Array.FindAll(ex.Types, type => type != null);
			}
		}

		/// <summary>
		/// Requires a loaded assembly. It sorts each loadable type into at most one list, and the
		/// first check that matches wins, so a type passing the tool-window test is never also
		/// listed as a standard plug-in.
		/// </summary>
		private void LoadTypes()
		{
			if (_Assembly == null)
				throw new InvalidOperationException("PlugInAssembly.LoadTypes called but Assembly was never loaded.");

			HighResolutionTimer timer = new HighResolutionTimer();
			Log.Send("Loading types...");
			try
			{
				timer.Start();
				ArrayList pluginTypeList = new ArrayList();
				ArrayList optionTypeList = new ArrayList();
				ArrayList toolTypeList = new ArrayList();
				ArrayList viewTypeList = new ArrayList();
				try
				{
					foreach (Type type in GetLoadableTypes())
					{
						if (IsToolWindowPlugIn(type))
							toolTypeList.Add(type);
						else if (IsOptionsPage(type))
							optionTypeList.Add(type);
						else if (IsStandardPlugIn(type))
							pluginTypeList.Add(type);
						else if (IsViewPane(type))
							viewTypeList.Add(type);
					}
				}
				catch (Exception ex)
				{
					Log.SendException("Exception raised while loading types", ex);
					// Rethrows after logging. Because the arrays are assigned only after the loop,
					// a failed scan leaves the previous type arrays in place and Load's outer
					// catch reports Failure.
					throw;
				}
				_PlugInTypes = ArrayListToTypeArray(pluginTypeList);
				_OptionsPageTypes = ArrayListToTypeArray(optionTypeList);
				_ToolWindowTypes = ArrayListToTypeArray(toolTypeList);
				_ViewPaneTypes = ArrayListToTypeArray(viewTypeList);

			}
			finally
			{
				timer.Stop();
				LogBase<Log>.SendMsg("Loading types... (Time: {0})", timer.Duration);
			}
		}
		#endregion

		#region Private Loading methods
		private void ChangeState(PlugInState newState)
		{
			_State = newState;
		}

		/// <summary>
		/// Loads from the path with no ability, authorization or restriction checks, and records
		/// the load time whether it succeeds or not.
		/// </summary>
		private PlugInLoadResult TestLoad(string path, out Assembly loadedAssembly)
		{
			loadedAssembly = null;

			HighResolutionTimer timer = new HighResolutionTimer(true);
			try
			{
				loadedAssembly = Assembly.LoadFrom(path);
				return PlugInLoadResult.Success;
			}
			catch (Exception exc)
			{
				Log.SendException(string.Format("Exception occurred while attempting to load assembly at \"{0}\".", path), exc);
				return PlugInLoadResult.Failure;
			}
			finally
			{
				_LoadTime = timer.Stop();
				LogBase<Log>.SendMsg("Assembly load time: {0}", timer);
			}
		}
		
		/// <summary>
		/// Empties the demandable table, takes the instance out of its owning collection and marks
		/// it Unloaded. Load uses it when the assembly is rejected after it was loaded.
		/// </summary>
		private void Clear()
		{
			DemandableItems.Clear();
			if (_Collection != null)
				_Collection.Remove(this);
			ChangeState(PlugInState.Unloaded);
		}

		private PlugInLoadResult LoadAssembly(string path, out Assembly loadedAssembly)
		{
			loadedAssembly = null;
			// UnderDevelopment assemblies are refused before any file access.
			if (LoadAbility == LoadAbilityType.UnderDevelopment)
			{
				LogBase<Log>.SendWarning("Attempted to load \"{0}\" but it is Under Development.", _Name);
				return PlugInLoadResult.Failure;
			}

            if (_TargetFramworkMismatch)
                return PlugInLoadResult.Failure;

			HighResolutionTimer timer = new HighResolutionTimer(true);
			try
			{
                // Raw loading reads the file into memory and loads the image from bytes, while
                // LoadFrom loads by path. Load later sets the plug-in's directory on
                // AssemblyManager before scanning types in the raw case.
                if (_Loader.UseRawAssemblyLoad)
                {
                    byte[] bytes = File.ReadAllBytes(path);
                    loadedAssembly = Assembly.Load(bytes);
                }
                else
                {
                    loadedAssembly = Assembly.LoadFrom(path);
                }
				// When only authorized plug-ins may load, a missing
				// ZenmeRixAuthorizedAssemblyAttribute counts as unauthorized. The out value is
				// nulled, but the runtime has already loaded the assembly, because .NET Framework
				// cannot unload a single assembly.
				if (_Loader.LoadDXPlugInsOnly)
				{
					object attrib = GetCustomAttribute(loadedAssembly, typeof(ZenmeRixAuthorizedAssemblyAttribute));
					ZenmeRixAuthorizedAssemblyAttribute authorize = attrib as ZenmeRixAuthorizedAssemblyAttribute;
					if (authorize == null || authorize.Authorization == LoadAuthorization.Unauthorized)
					{
						LogBase<Log>.SendWarning("Attempted to load \"{0}\" but it is not authorized.", _Name);
						loadedAssembly = null;
						return PlugInLoadResult.Unauthorized;
					}
				}
				// RetrieveRestrictions reads _Assembly. Callers pass _Assembly itself as the out
				// argument, so it already holds the new assembly at this point.
				RetrieveRestrictions();
				return PlugInLoadResult.Success;
			}
			catch (Exception exc)
			{
				Log.SendException(string.Format("Exception occurred while attempting to load assembly at \"{0}\".", path), exc);

                // Remembering a bad image makes every later attempt fail fast through the check
                // above.
                if (exc is BadImageFormatException)
                    _TargetFramworkMismatch = true;

				return PlugInLoadResult.Failure;
			}
			finally
			{
				_LoadTime = timer.Stop();
				LogBase<Log>.SendMsg("Assembly load time: {0}", timer);
			}
		}

        /// <summary>
        /// HasRestrictions is true when there is a version restriction or at least one product
        /// restriction. IsRestricted decides whether they actually block loading.
        /// </summary>
        private void RetrieveRestrictions()
        {
            _VersionRestriction = GetCustomAttribute(typeof(VisualStudioVersionRestrictionAttribute)) as VisualStudioVersionRestrictionAttribute;
            _ProductRestrictions = GetCustomAttributes(typeof(ZenmeRixProductRestrictionAttribute)) as ZenmeRixProductRestrictionAttribute[];
            _HasRestrictions = _VersionRestriction != null || (_ProductRestrictions != null && _ProductRestrictions.Length != 0);
        }

		private bool IsEnabledAssembly(string path)
		{
			return ProductManager.CanLoadPlugIn(_Assembly, path);
		}
        /// <summary>
        /// A disabled assembly never registers demandables. Otherwise, one already in the
        /// collection, one whose file changed or one under development does not either. The
        /// remaining assemblies register only when IsLoadablePlugIn accepts them, and that call
        /// also files them in the loader's evaluation lists.
        /// </summary>
        private void DefineRegisterDemandablesValue(bool inCollection)
        {
            if (_Loader.IsDisabledAssembly(FileName))
            {
                _RegisterDemandables = false;
                return;
            }
				
			_RegisterDemandables = true;
			if (inCollection || AssemblyChanged || LoadAbility == LoadAbilityType.UnderDevelopment)
			{
				_RegisterDemandables = false;
				return;
			}
			_RegisterDemandables = IsLoadablePlugIn();
        }

        internal bool RegisterDemandableProxy
        {
            get
            {
                if (!_RegisterProxyKnown)
                {
                    // A proxy is registered only for an available, demandable, present, unchanged
                    // and unrestricted assembly. The result is cached on first read and later
                    // changes to those inputs are not seen.
                    _RegisterDemandableProxy = LoadAbility == LoadAbilityType.Available && RegisterDemandables && ExistsOnDisk && !AssemblyChanged && !HasRestrictions;
                    _RegisterProxyKnown = true;
                }
                return _RegisterDemandableProxy;
            }
        }

		internal bool FreshInCollection
		{
			get { return _FreshInCollection; }
			set { _FreshInCollection = value; }
		}

		internal bool ExistOnStartUp
		{
			get { return _ExistOnStartUp; }
		}

		internal string ShortFileName
		{
			get { return _ShortFileName; }
		}

		/// <summary>
		/// Stored options win. The attribute defaults fill in only the parts that the options
		/// report as invalid, and reading DefaultLoadType can trigger the attribute calculation.
		/// </summary>
		private void CorrectLoadOptionsIfNeeded()
		{
			if (!LoadOptions.LoadTypeValid)
				LoadOptions.LoadType = DefaultLoadType;

			if (!LoadOptions.LoadAbilityValid)
			{
				LoadOptions.LoadAbility = _AtrLoadAbility;
				LoadOptions.LoadAbilityAfterRestart = _AtrLoadAbility;
			}
		}

		/// <summary>
		/// Must run after the demandables are read and _RegisterDemandables is decided, because it
		/// registers a loader listener for each startup demandable that triggers a load.
		/// </summary>
		private void SetEventListener()
		{
			_ExistOnStartUp = ExistsOnDisk;
			if (_ExistOnStartUp && _RegisterDemandables)
			{
				foreach (DemandableItem di in DemandableItems[DemandType.ApplicationStartup])
				{
					if (di.TriggersLoad)
						_Loader.AddEventListener(di, this);
				}
			}
		}

		private void SetShortFileName(string fileName)
        {
            _ShortFileName = Path.GetFileNameWithoutExtension(fileName);
        }

        #endregion

        #region Implicit Interface Implementation
        DevExpress.CodeRush.Common.IDemandableItemTable DevExpress.CodeRush.Common.IPlugInAssembly.DemandableItems
        {
            get { return DemandableItems; }
        }
        #endregion

        internal string ProductModuleKey
        {
            // With an assembly loaded, the key is re-read from ProductManager on every access and
            // replaces the stored one. Otherwise the value read from the profile is returned.
            get
            {
                if (Assembly != null)
                {
                    _ProductModuleKey = ProductManager.GetProductModuleKey(Assembly);
                }
                return _ProductModuleKey;
            }
            set { _ProductModuleKey = value; }
        }

		private bool HasZenmeRixAssemblyAttribute
        {
			// Without an assembly, the value read from the profile is returned. Otherwise either
			// attribute type counts, and the result is cached for the next profile save.
			get { 
				if (_Assembly == null) 
					return _HasZenmeRixAssemblyAttribute;

				_HasZenmeRixAssemblyAttribute = _Assembly.IsDefined(typeof(ZenmeRixAssemblyAttribute), false) || _Assembly.IsDefined(typeof(CodeRushAssemblyAttribute), false);

				return _HasZenmeRixAssemblyAttribute; }
		}

		private bool CalculateZenmeRixFieldsNeeded
		{
			// True when the fields were never filled, or when they came from the profile and an
			// assembly has since been loaded. For example, after LoadFromXml and then Load, the
			// first Name read recomputes from the assembly.
			get { return !_ZenmeRixAssemblyFieldsValid || (!_CalculatedAfterLoad && _Assembly != null); }
		}


		protected internal virtual void SetCollection(PlugInAssemblyCollection collection)
		{
			_Collection = collection;
		}

		internal void SetProfileOnLoad(bool value)
		{
			_ProfileOnLoad = value;
		}

		#region Internal Implementation
		/// <summary>
		/// Merges settings from another instance of the same plug-in. The after-restart load
		/// ability is copied over, and the load type is re-read from stored options. It returns
		/// whether anything changed so the caller can react.
		/// </summary>
		internal bool ReLoadSomeOptions(PlugInAssembly assembly)
		{
			bool isChanged = false;

			// Update likely values that were forced to "active" during plugins that are added dynamically need updating
			if (assembly.LoadAbilityAfterRestart != LoadAbilityAfterRestart)
			{
				LoadAbilityAfterRestart = assembly.LoadAbilityAfterRestart;
				isChanged = true;
			}

            // NOTE: We need to simply trust the user-defined load type settings, and not
            // refresh it from the build option, otherwise it would erase the user-defined setting
            PlugInLoadType newLoadType = LoadOptions.ReadLoadType();
            if (LoadType != newLoadType)
            {
                LoadType = newLoadType;
                if (newLoadType == PlugInLoadType.StartUp)
                    _FreshInCollection = true;
                isChanged = true;
            }

            return isChanged;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Loads an assembly without adding it to the profile.
		/// </summary>
		public void PreLoadPlugInAssembly()
		{
			string path;
			if (!LoaderEngine.FindPlugIn(_FileName, out path))
			{
				LogBase<Log>.SendWarning("Cannot load \"{0}\" because it could not be found.", _FileName);
				return;
			}
			try
			{
				if (_Assembly == null)
				{
					PlugInLoadResult result = LoadAssembly(path, out _Assembly);
					if (result != PlugInLoadResult.Success)
						LogBase<Log>.SendWarning("Cannot preload \"{0}\".", _FileName);
				}
			}
			catch (Exception ex)
			{
				Log.SendExceptionSync(ex);
			}
		}

        /// <summary>
        /// Returns AlreadyLoaded or AlreadyLoading without side effects. Otherwise it sets the
        /// state to Loading and registers itself as the loader's current assembly, and it clears
        /// that registration in the outer finally on every path.
        /// </summary>
        public PlugInLoadResult Load()
		{
			if (Loaded)
			{
				LogBase<Log>.SendWarning("Attempted to load \"{0}\" but it is already loaded.", _Name);
				return ALREADY_LOADED;
			}
            if (Loading)
			{
				LogBase<Log>.SendWarning("Attempted to load \"{0}\" but it is already loading.", _Name);
				return ALREADY_LOADING;
			}

			_Loader.SetLoadedAssembly(this);
			ChangeState(PlugInState.Loading);
			try
			{
				string path;
				if (!LoaderEngine.FindPlugIn(_FileName, out path))
				{
					LogBase<Log>.SendWarning("Cannot load \"{0}\" because it could not be found.", _FileName);
					ChangeState(PlugInState.Unloaded);
					return DOES_NOT_EXIST;
				}
                // The idle timer stays off for the whole load, and the inner finally resumes it
                // even when a step throws.
                DevExpress.CodeRush.Core.CodeRush.DisableIdleTimer();
				try
				{
					if (_Assembly == null)
					{
						PlugInLoadResult result = LoadAssembly(path, out _Assembly);
						if (result != PlugInLoadResult.Success)
						{
							ChangeState(PlugInState.Unloaded);
							return result;
						}
					}
					
					if (!IsEnabledAssembly(path))
					{
						Clear();
						return FAILURE;
					}

                    // Outside collection loading, a restricted assembly is removed from the
                    // collection. During collection loading it stays in the collection as Unloaded
                    // and is reported as SuccessHasRestrictions, before the expensive type scan.
                    if (!_Loader._LoadingCollection)
                    {
                        // Outside collection loading the restrictions are checked at run-time.
                        if (IsRestricted)
                        {
                            Clear();
                            return FAILURE_HAS_RESTRICTIONS;
                        }
                    }
                    else
                    {
                        // NOTE: During collection loading we want to correctly pre-detect plugins with restrictions
                        // as such we will return an indicator right away, with a special restrictions code,
                        // this is used later during the preload as an "instant failure" to just quickly include
                        // the associated plugin in the restrictions, and avoid slow LoadTypes() checks.
                        if (HasRestrictions && IsRestricted)
                        {
                            ChangeState(PlugInState.Unloaded);
                            return SUCCESS_HAS_RESTRICTIONS;
                        }
                    }

					// A changed file forces profiling, so the stored attribute values and file
					// stamps are not reused for a different build.
					if (AssemblyChanged)
					{
						_ProfileOnLoad = true;
					}

					if (_ProfileOnLoad)
					{
						FileInfo info = new FileInfo(path);
						_FileLastWriteTime = info.LastWriteTime;
						_FileSize = info.Length;

						// Invalidating the caches here makes the IsPlugIn and IsLoadablePlugIn
						// checks below read AssemblyType and the evaluation dates from the newly
						// loaded assembly.
						_ZenmeRixAssemblyFieldsValid = false;
						_AssemblyFieldsValid = false;
						_EvaluationStatusValid = false;
						DemandableItems.Clear();
					}
					
					if (!IsPlugIn())
					{
						Clear();
						return INVALID_PLUGIN;
					}

					// Expired or future assemblies skip the type scan but still reach the Loaded
					// state below with no types registered.
					if (IsLoadablePlugIn())
					{
						// When we load types here, if there was an exception then we don't want to
						// call initialize.  We only want to initialize when everything loaded fine.
						// So we will just set the exception tracking assembly to this if we need
						// profiling.
						if (_ProfileOnLoad)
							_Loader.SetProfilingAssembly(this);

						try
						{
                            if (_Loader.UseRawAssemblyLoad)
                            {
                                AssemblyManager.RawAssemblyDirectory = Path.GetDirectoryName(path);
                            }
							LoadTypes();
							RegisterAll();
						}
						finally
						{
							if (_ProfileOnLoad)
								_Loader.SetProfilingAssembly(null);
						}
					}

					ChangeState(PlugInState.Loaded);

					if (_Collection != null) 
						_Collection.PlugInLoaded();

					CorrectLoadOptionsIfNeeded();

					return PlugInLoadResult.Success;
				}
				finally
				{
	                DevExpress.CodeRush.Core.CodeRush.ResumeIdleTimer();
				}
			}
			catch 
			{
				ChangeState(PlugInState.Unloaded);
				return PlugInLoadResult.Failure;
			}
			finally
			{
				_Loader.SetLoadedAssembly(null);
			}
		}

        /// <summary>
        /// Loads the assembly if needed without changing state or scanning types. It returns
        /// Success at once when an assembly is already present.
        /// </summary>
        public PlugInLoadResult ForceAssemblyLoad()
		{
			if (_Assembly != null) return PlugInLoadResult.Success;

			string path;
			if (!LoaderEngine.FindPlugIn(_FileName, out path))
			{
				LogBase<Log>.SendWarning("Cannot load \"{0}\" because it could not be found.", _FileName);
				return PlugInLoadResult.DoesNotExists;
			}

			return LoadAssembly(path, out _Assembly);
		}

		public void Unload()
		{
			if (Unloading)
			{
				LogBase<Log>.SendWarning("Attempted to unload \"{0}\" but it is already unloading.", _Name);
				return;
			}
			if (!Loaded)
			{
				return;
			}

			// Plug-ins are released in reverse creation order. Dispose runs before FinalizePlugIn,
			// and a failure on one plug-in is logged without stopping the others.
			for (int i = _PlugIns.Length - 1; i >= 0; i--)
			{
				try
				{
					IPlugIn plugIn = _PlugIns[i];
					if (plugIn is IDisposable)
						((IDisposable)plugIn).Dispose();
					plugIn.FinalizePlugIn();
				}
				catch (Exception ex)
				{
					Log.SendException(string.Format("Problem finalizing plug-in: {0}", _Name), ex);
				}
			}
            _PlugIns = new IPlugIn[0]; // This removes our references to each plugin which we no longer need, otherwise we get "Disposed but still referenced" errors.

			// Do not unload assembly or we will remove page types, tool window types, and view pane types.
		}

		/// <summary>
		/// Loads the assembly on demand. It returns null when loading does not succeed or when the
		/// lookup throws.
		/// </summary>
		public Type GetType(string typeName)
		{
			if (!Loaded)
				if (Load() != PlugInLoadResult.Success)
					return null;

			try
			{
				return _Assembly.GetType(typeName);
			}
			catch (Exception ex)
			{
				Log.SendException(string.Format("Exception raised while getting type, '{0}', from assembly, '{1}'", typeName, _Assembly.FullName), ex);
			}
			return null;
		}

		public override string ToString()
		{
			return Path.GetFileNameWithoutExtension(_FileName);
		}

        internal bool TargetFramworkMismatch
        {
            get { return _TargetFramworkMismatch; }
        }
		#endregion

		#region Public Properties
        public bool RegisterDemandables
        {
            get { return _RegisterDemandables; }
            set { _RegisterDemandables = value; }
        }
		public Assembly Assembly
		{
			get { return _Assembly; }
		}

		public Type[] PlugInTypes
		{
			get { return _PlugInTypes; }
		}

		public Type[] OptionsPageTypes
		{
			get { return _OptionsPageTypes; }
		}

		public Type[] ToolWindowTypes
		{
			get { return _ToolWindowTypes; }
		}

		public IPlugIn[] PlugIns
		{
			get { return _PlugIns; }
		}

		public Type[] ViewPaneTypes
		{
			get { return _ViewPaneTypes; }
		}

		public bool NeedsProfiling
		{
			get { return _ProfileOnLoad; }
		}

		/// <summary>
		/// Created on first access with this instance as owner. Load and Clear empty it, but the
		/// same table object is kept.
		/// </summary>
		public DemandableItemTable DemandableItems
		{
			get
			{
				if (_DemandableItems == null)
					_DemandableItems = new DemandableItemTable(this);
				return _DemandableItems;
			}
		}


        public bool HasRestrictions
        {
            get { return _HasRestrictions; }
        }
        /// <summary>
        /// The version restriction is checked first. Any product restriction other than
        /// OnlyWhenOtherProductsInstalled blocks as soon as it reports restricted, and the OnlyWhen
        /// ones are collected for the installed-products comparison below.
        /// </summary>
        public bool IsRestricted
        {
            get
            {
                if (_VersionRestriction != null && _VersionRestriction.IsRestricted())
                    return true;

                if (_ProductRestrictions != null && _ProductRestrictions.Length != 0)
                {
                    ArrayList restrictedProductIDs = new ArrayList();
                    foreach (ZenmeRixProductRestrictionAttribute restrictionAttribute in _ProductRestrictions)
                    {
                        if (restrictionAttribute.RestrictionType == RestrictionType.OnlyWhenOtherProductsInstalled)
                        {
                            // Add it to the candidates of set to compare
                            if (restrictionAttribute.IsRestricted())
                                restrictedProductIDs.Add(restrictionAttribute.ProductID);
                        }
                        else // Just let is evaluate whether we get a block on any product restriction
                        {
                            if (restrictionAttribute.IsRestricted())
                                return true;
                        }
                    }

                    // The OnlyWhenOtherProductsInstalled restrictions block only when every
                    // installed product apart from ZenmeRix is in the restricted set. For example,
                    // if products A and B are restricted and only A is installed, the assembly is
                    // blocked. If C is also installed, it is not blocked.
                    if (restrictedProductIDs.Count == 0)
                        return false; // No restriction

                    // Compare the given restriction candidates with the installed products
                    bool hasOtherProducts = false;
                    foreach (ZenmeRixProduct product in ProductManager.Products)
                    {
                        if (product.ID != DevExpress.CodeRush.Common.ProductIds.ZenmeRix && !restrictedProductIDs.Contains(product.ID))
                        {
                            // installed product wasn't listed in the restrictions, 
                            // that means we have a candidate for valid install
                            hasOtherProducts = true;
                            break;
                        }
                    }
                    // No other CodeRush-based products besides the mutually exclusive products were found
                    if (!hasOtherProducts)
                        return true; // Block
                }

                return false;
            }
        } 

		/// <summary>
		/// Returns whether the file has changed.
		/// </summary>
		public bool AssemblyChanged
		{
			// A file that cannot be found counts as unchanged. The times are compared as strings,
			// which drops sub-second ticks, matching the seconds-precision time written to and
			// parsed from the profile.
			get
			{
				string path;
				if (!LoaderEngine.FindPlugIn(_FileName, out path)) 
					return false;

				FileInfo info = new FileInfo(path);
				return _FileLastWriteTime.ToString() != info.LastWriteTime.ToString()
					|| _FileSize != info.Length;
			}
		}

		public bool ExistsOnDisk
		{
			get
			{
				string fullPath;
				return LoaderEngine.FindPlugIn(_FileName, out fullPath);
			}
		}

		public PlugInLoadType LoadType
		{
			// Reads and writes go to the lazily created load options, so the user's stored choice
			// is what this reports.
			get { return LoadOptions.LoadType; }
			set { LoadOptions.LoadType = value;	}
		}

		public PlugInLoadType DefaultLoadType
		{
			get
			{
				if (CalculateZenmeRixFieldsNeeded)
					CalculateZenmeRixAssemblyFields();

				return _DefaultLoadType;
			}
		}

		public LoadAbilityType LoadAbility
		{
			get { return LoadOptions.LoadAbility; }
			set { LoadOptions.LoadAbility = value; }
		}

		public LoadAbilityType LoadAbilityAfterRestart
		{
			get { return LoadOptions.LoadAbilityAfterRestart; }
			set { LoadOptions.LoadAbilityAfterRestart = value; }
		}

		public bool Loaded
		{
			get { return _State == PlugInState.Loaded; }
		}

		public bool Loading
		{
			get { return _State == PlugInState.Loading; }
		}

		public bool Unloaded
		{
			get { return _State == PlugInState.Unloaded; }
		}

		public bool Unloading
		{
			get { return _State == PlugInState.Unloading; }
		}

		public PlugInState State
		{
			get { return _State; }
		}

		public string FileName
		{
			get	{ return _FileName;	}
		}

        internal PlugInLoadOptions LoadOptions
        {
            get
            {
                if (_LoadOptions == null)
                    _LoadOptions = new PlugInLoadOptions(this);
                return _LoadOptions;
            }
            set { _LoadOptions = value; }
        }

		public EvaluationStatus EvaluationStatus
		{
			get
			{
				// The result is cached only when an assembly was loaded. Without one,
				// GetEvaluationStatus runs again on each read, since the file or module may appear
				// later.
				if (!_EvaluationStatusValid)
				{
					_EvaluationStatus = GetEvaluationStatus();
					_EvaluationStatusValid = _Assembly != null;
				}
				return _EvaluationStatus;
			}
		}

		public string Name
		{
			get
			{
				if (CalculateZenmeRixFieldsNeeded)
					CalculateZenmeRixAssemblyFields();
				return _Name;
			}
		}

		public string UpdateLinkText
		{
			get
			{
				if (CalculateZenmeRixFieldsNeeded)
					CalculateZenmeRixAssemblyFields();
				return _UpdateLinkText;
			}
		}

		public string UpdateLinkURL
		{
			get
			{
				if (CalculateZenmeRixFieldsNeeded)
					CalculateZenmeRixAssemblyFields();
				return _UpdateLinkURL;
			}
		}

		public ZenmeRixAssemblyType AssemblyType
		{
			get
			{
				if (CalculateZenmeRixFieldsNeeded)
					CalculateZenmeRixAssemblyFields();
				return _AssemblyType;
			}
		}

		public DateTime StartDate
		{
			get
			{
				if (CalculateZenmeRixFieldsNeeded)
					CalculateZenmeRixAssemblyFields();
				return _StartDate;
			}
		}

		public DateTime ExpirationDate
		{
			get
			{
				if (CalculateZenmeRixFieldsNeeded)
					CalculateZenmeRixAssemblyFields();
				return _ExpirationDate;
			}
		}

		public PlugInLoadType ActiveLoadType
		{
			get
			{
				// Equilibrium resolves to the default load type, and a default that is also
				// Equilibrium becomes Active. _DefaultLoadType is read directly here, without the
				// lazy calculation the DefaultLoadType property performs.
				PlugInLoadType loadType = LoadType;
				if (loadType == PlugInLoadType.Equilibrium)
				{
					if (_DefaultLoadType == PlugInLoadType.Equilibrium)
						_DefaultLoadType = PlugInLoadType.Active;
					return _DefaultLoadType;
				}
				return loadType;
			}
		}

		public string AssemblyName
		{
			get
			{
				if (!_AssemblyFieldsValid)
					CalculateAssemblyFields();
				return _AssemblyName;
			}
		}

		public string AssemblyTitle
		{
			get
			{
				if (!_AssemblyFieldsValid)
					CalculateAssemblyFields();
				return _AssemblyTitle;
			}
		}

		public string AssemblyDescription
		{
			get
			{
				if (!_AssemblyFieldsValid)
					CalculateAssemblyFields();
				return _AssemblyDescription;
			}
		}

		public string AssemblyProduct
		{
			get
			{
				if (!_AssemblyFieldsValid)
					CalculateAssemblyFields();
				return _AssemblyProduct;
			}
		}

		public string AssemblyCompany
		{
			get
			{
				if (!_AssemblyFieldsValid)
					CalculateAssemblyFields();
				return _AssemblyCompany;
			}
		}

		public string AssemblyCopyright
		{
			get
			{
				if (!_AssemblyFieldsValid)
					CalculateAssemblyFields();
				return _AssemblyCopyright;
			}
		}

		public string AssemblyTrademark
		{
			get
			{
				if (!_AssemblyFieldsValid)
					CalculateAssemblyFields();
				return _AssemblyTrademark;
			}
		}

		public string AssemblyCulture
		{
			get
			{
				if (!_AssemblyFieldsValid)
					CalculateAssemblyFields();
				return _AssemblyCulture;
			}
		}

		public string AssemblyVersion
		{
			get
			{
				if (!_AssemblyFieldsValid)
					CalculateAssemblyFields();
				return _AssemblyVersion;
			}
		}

		#region Profile option properties
		public double LoadTime
		{
			get	{ return _LoadTime; }
		}

		public DateTime FileLastWriteTime
		{
			get	{ return _FileLastWriteTime; }
		}

		public long FileSize
		{
			get	{ return _FileSize; }
		}
		#endregion
		#endregion

		#region IXmlStorable Members

		/// <summary>
		/// Saves the attributes of the plug-in so on startup we don't have to use reflection to get the attributes.
		/// </summary>
		public void StoreToXml(XmlWriter writer, string version)
		{
			// The en-US full date-time pattern gives the write time a culture-independent form
			// that LoadFromXml parses back with the same pattern.
			if (writer == null)
				throw new ArgumentNullException("writer");
			System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("en-US", false);

			// Writes nothing when the attribute fields cannot be computed, for example with no
			// assembly and no profile values, so no partial <plugin> element is produced.
			if (CalculateZenmeRixFieldsNeeded && !CalculateZenmeRixAssemblyFields()) 
				return;

			// Initial calcs
			writer.WriteStartElement("plugin");

			// The element order here is the exact sequence LoadFromXml reads. Adding or moving an
			// element requires the same change in both methods.
			writer.WriteElementString("file_name", _FileName);
			writer.WriteElementString("last_write_time", _FileLastWriteTime.ToString(cultureInfo.DateTimeFormat.FullDateTimePattern, cultureInfo));
			writer.WriteElementString("load_time", _LoadTime.ToString());
			writer.WriteElementString("file_size", Convert.ToString(_FileSize));

			// ZenmeRixAssemblyAttrib
			writer.WriteElementString("name", Name);
			writer.WriteElementString("update_link_text", UpdateLinkText);
			writer.WriteElementString("update_link_url", UpdateLinkURL);
			writer.WriteElementString("assembly_type", AssemblyType.ToString());
            writer.WriteElementString("default_load_type", DefaultLoadType.ToString());

			// AssemblyInfo
			writer.WriteElementString("assembly_name", AssemblyName);
			writer.WriteElementString("assembly_title", AssemblyTitle);
			writer.WriteElementString("assembly_description", AssemblyDescription);
			writer.WriteElementString("assembly_product", AssemblyProduct);
			writer.WriteElementString("assembly_company", AssemblyCompany);
			writer.WriteElementString("assembly_copyright", AssemblyCopyright);
			writer.WriteElementString("assembly_trademark", AssemblyTrademark);
			writer.WriteElementString("assembly_culture", AssemblyCulture);
			writer.WriteElementString("assembly_version", AssemblyVersion);

            writer.WriteElementString("has_restrictions", Convert.ToString(_HasRestrictions));
            writer.WriteElementString("product_module_key", ProductModuleKey);
            writer.WriteElementString("has_zenmerix_attribute", Convert.ToString(HasZenmeRixAssemblyAttribute));

			// Demandables
			DemandableItems.StoreToXml(writer, version);

			writer.WriteEndElement();

			// The load options are saved alongside the profile entry.
			LoadOptions.Save();
        }
		/// <summary>
		/// Uses a fixed default version string for the demandable serialization. The parameterless
		/// LoadFromXml passes the same value.
		/// </summary>
		public void StoreToXml(XmlWriter writer)
		{
			StoreToXml(writer, "1.82");
		}

        /// <summary>
        /// The profile does not hold start or expiration dates. They come from the product module
        /// when a key is stored, the file is found and the module expires, and otherwise stay as
        /// they are.
        /// </summary>
        private void LoadEvalDates()
        {
            string fullPath;
            if (string.IsNullOrEmpty(_ProductModuleKey) || !LoaderEngine.FindPlugIn(_FileName, out fullPath))
                return;
            ProductModule pm = ProductManager.GetProductModule(fullPath);
            if (pm == null || !pm.Expires)
                return;
            _StartDate = pm.StartDate;
            _ExpirationDate = pm.ExpirationDate;
        }

        public void LoadFromXml(XmlReader reader, string version, PlugInAssemblyCollection ownerCollection)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            try
            {
                System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("en-US", false);

                // Initial calcs
                reader.ReadStartElement("plugin");
                // Each ReadElementString call consumes the next element in order, so a missing or
                // reordered element throws and the catch below takes over.
                _FileName = reader.ReadElementString("file_name");
                SetShortFileName(_FileName);
                _FileLastWriteTime = DateTime.ParseExact(reader.ReadElementString("last_write_time"), cultureInfo.DateTimeFormat.FullDateTimePattern, cultureInfo);
                _LoadTime = double.Parse(reader.ReadElementString("load_time"));
                _FileSize = Convert.ToInt64(reader.ReadElementString("file_size"));

                // ZenmeRixAssemblyAttrib
                _Name = reader.ReadElementString("name");
                _UpdateLinkText = reader.ReadElementString("update_link_text");
                _UpdateLinkURL = reader.ReadElementString("update_link_url");
                _AssemblyType = (ZenmeRixAssemblyType)Enum.Parse(typeof(ZenmeRixAssemblyType), reader.ReadElementString("assembly_type"), true);
                _DefaultLoadType = (PlugInLoadType)Enum.Parse(typeof(PlugInLoadType), reader.ReadElementString("default_load_type"), true);

                // AssemblyInfo
                _AssemblyName = reader.ReadElementString("assembly_name");
                _AssemblyTitle = reader.ReadElementString("assembly_title");
                _AssemblyDescription = reader.ReadElementString("assembly_description");
                _AssemblyProduct = reader.ReadElementString("assembly_product");
                _AssemblyCompany = reader.ReadElementString("assembly_company");
                _AssemblyCopyright = reader.ReadElementString("assembly_copyright");
                _AssemblyTrademark = reader.ReadElementString("assembly_trademark");
                _AssemblyCulture = reader.ReadElementString("assembly_culture");
                _AssemblyVersion = reader.ReadElementString("assembly_version");
                _HasRestrictions = Convert.ToBoolean(reader.ReadElementString("has_restrictions"));

                _ProductModuleKey = reader.ReadElementString("product_module_key");
                _HasZenmeRixAssemblyAttribute = Convert.ToBoolean(reader.ReadElementString("has_zenmerix_attribute"));

                LoadEvalDates();
                // Values read from the profile count as valid, but _CalculatedAfterLoad stays
                // false, so loading the assembly later triggers a recompute.
                _ZenmeRixAssemblyFieldsValid = true;
                _AssemblyFieldsValid = true;

                LoadOptions.Load();
                
                // For a plug-in not yet in the collection, the after-restart load ability becomes
                // the current one.
                bool inCollection = ownerCollection.ContainsName(_Name);
                if (!inCollection)
                    LoadAbility = LoadAbilityAfterRestart; // To make sure the advance option is correct

                // Must precede SetEventListener, which only adds listeners when demandables are to
                // be registered.
                this.DefineRegisterDemandablesValue(inCollection);

                // Demandables
                DemandableItems.LoadFromXml(reader, version);
                reader.ReadEndElement(); // ("plugin");

                this.SetEventListener();
            }
            catch (Exception exception)
            {
                Log.SendException(string.Format("Could not load {0} from plug-in profile", _FileName), exception);

                // A failed read invalidates every cache and sets profiling, so the next Load
                // rebuilds all values from the assembly and the file.
                _ZenmeRixAssemblyFieldsValid = false;
                _AssemblyFieldsValid = false;
                _EvaluationStatusValid = false;
                DemandableItems.Clear();

                _ProfileOnLoad = true;
            }
        }
		public void LoadFromXml(XmlReader reader)
		{
			LoadFromXml(reader, "1.82", _Collection);
		}
		#endregion
	}
}
