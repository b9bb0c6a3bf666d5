/*
 * Describes an options page by category, page name, user level and quick-settings support. It can
 * read these from a page type or take them directly, and it creates page instances on demand. The
 * Type constructor requires an OptionsPage subclass and invokes the type's static GetCategory and
 * GetPageName through CallStaticMethod. It also reads the QuickSettingsSupported and UserLevel
 * attributes, including inherited ones. FullName doubles as the UniqueID for the LoadOnDemandType
 * base. A failure while creating a page is logged and answered with an ExceptionDetailsOptionsPage
 * describing it.
 */
using System;
using System.IO;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Common;


namespace DevExpress.CodeRush.Core {
    public class OptionsPageType : LoadOnDemandType {
        private const string STR_CategoryMethod = "GetCategory";
        private const string STR_PageNameMethod = "GetPageName";
        private string _Category;
        private string _PageName;
        private UserLevel _Level;
        private OptionsPage _Page;
        private bool _SupportsQuickSettings;

        /// <summary>
        /// The base constructor receives the type before the null check here runs, because
        /// constructor initializers execute first.
        /// </summary>
        public OptionsPageType(Type type) : base(type) {
            if (type == null)
                throw new ArgumentNullException("type");
            if (!type.IsSubclassOf(typeof(OptionsPage)))
                throw new ArgumentException(string.Format("parameter, \"type\" must descend from \"{0}\"",typeof(OptionsPage).FullName), "type");
            // The results are cast to string. A null result passes through, while any other
            // non-string value throws InvalidCastException.
            _Category = (string)CallStaticMethod(type, STR_CategoryMethod);
            _PageName = (string)CallStaticMethod(type, STR_PageNameMethod);
            // The mere presence of a QuickSettingsSupported attribute, even an inherited one,
            // turns support on. None of its properties are read.
            object[] quickSettingsSupportedAttributes = type.GetCustomAttributes(typeof(QuickSettingsSupportedAttribute), true);
            if (quickSettingsSupportedAttributes != null && quickSettingsSupportedAttributes.Length > 0)
                _SupportsQuickSettings = true;
            // When several UserLevel attributes are found, the first one returned wins. None found
            // means NewUser.
            object[] userLevelAttributes = type.GetCustomAttributes(typeof(UserLevelAttribute), true);
            if (userLevelAttributes.Length > 0)
                _Level = ((UserLevelAttribute)userLevelAttributes[0]).Level;
            else
                _Level = UserLevel.NewUser;
        }

        public OptionsPageType(string category, string pageName, UserLevel level) : this(category, pageName, level, false) { }

        /// <summary>
        /// No reflection or validation happens on this path. The values are stored as given,
        /// including null or empty names.
        /// </summary>
        public OptionsPageType(string category, string pageName, UserLevel level, bool supportsQuickSettings) {
            _Category = category;
            _PageName = pageName;
            _Level = level;
            _SupportsQuickSettings = supportsQuickSettings;
        }

        /// <summary>
        /// Each call creates a new page and keeps only the latest one in _Page. The fallback error
        /// page is returned but not stored.
        /// </summary>
        public OptionsPage CreateInstance() {
            try
            {
                _Page = (OptionsPage)Activator.CreateInstance(RealType);
                return _Page;
            }
            catch (Exception ex)
            {
                Log.SendException("Exception occurred creating OptionsPage.", ex);
                ExceptionDetailsOptionsPage epage = new ExceptionDetailsOptionsPage();
                epage.SetExceptionDetails(ex, FullName);
                return epage;
            }
        }

        /// <summary>
        /// A new storage is created per call, keyed by the page's real type. The caller should
        /// dispose it, as MessageLogOptions does with its own storage.
        /// </summary>
        public DecoupledStorage GetStorage() { return new DecoupledStorage(RealType); }

        public string Category { get { return _Category; } }
        public string PageName { get { return _PageName; } }
        /// <summary>
        /// "Editor" and "Formatting" give "Editor\Formatting", as the page's own FullName (on every
        /// platform: a page's name is no file path). With an empty category it is just the page name.
        /// </summary>
        public string FullName { get { return string.IsNullOrEmpty(Category) ? PageName : Category + @"\" + PageName; } }
        public UserLevel Level { get { return _Level; } }
        public bool SupportsQuickSettings { get { return _SupportsQuickSettings; } }

        protected override string ClassName { get { return string.Empty; } }
        protected override DemandType DemandType { get { return DevExpress.CodeRush.Common.DemandType.OptionsPage; } }
        /// <summary>
        /// Keyed by FullName, so two page types with the same category and name get the same
        /// identifier.
        /// </summary>
        protected override string UniqueID { get { return FullName; } }
    }
}
