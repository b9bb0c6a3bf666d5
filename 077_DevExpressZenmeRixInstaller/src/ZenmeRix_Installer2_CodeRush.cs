/*
 * Builds an installer framework on System.Configuration.Install: InstallerBase hooks Install,
 * Uninstall and Rollback, fills a property table from context parameters, and calls the feature
 * methods once for each registered IDE configuration. GenericInstallerBase's feature writes
 * registry keys through a nested BaseRegistryKeysInstaller and then runs an external version tool.
 * On uninstall it runs the tool first and removes the keys after. BaseRegistryKeysInstaller reads
 * XML documents of properties and registry entries, expands bracketed placeholders, and creates or
 * deletes keys under HKLM or HKCR. ResourceUtils reads embedded resources, and the VSConfiguration
 * classes detect an IDE version by its DTE ProgID. Context must be set before these run, because
 * parameter lookup and logging read it.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Collections;
using System.IO;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Text;
using System.Security;

namespace DevExpress.ZenmeRix.Installer
{
    #region GenericInstallerBase
    /// <summary>
    /// The cfg argument is ignored by every feature method here. With several registered
    /// configurations, the same keys and the same tool run are repeated once per configuration.
    /// </summary>
    public abstract class GenericInstallerBase : InstallerBase
    {
        protected abstract string ProductName { get; }
        protected abstract BaseRegistryKeysInstaller RegistryKeyInstaller { get; }
        const string STR_VersionToolFileName4 = "ZenmeRixVersion4.exe";
        /// <summary>
        /// A null value yields a bare switch such as "/u". Otherwise the result is /name="value",
        /// with inner quotes escaped as \". For example, name Version with value 1"2 becomes
        /// /Version="1\"2".
        /// </summary>
        string GetArg(string name, object value)
        {
            if (value == null)
                return String.Format("/{0}", name);
            else
                return String.Format("/{0}=\"{1}\"", name, value.ToString().Replace("\"", "\\\""));

        }
        /// <summary>
        /// A space is added before every switch, so the finished argument string starts with a
        /// space, e.g. " /u /InstallerPath=\"...\"".
        /// </summary>
        void AppendArg(ref string args, string name, object value)
        {
            args = args + " " + GetArg(name, value);
        }

        /// <summary>
        /// The product name sits between the fixed namespace prefix and ".dll". The file is looked
        /// up in the SETUP folder under the bin path.
        /// </summary>
        protected virtual string InstallerFileName { get { return String.Format("DevExpress.ZenmeRix.Installer.{0}.dll", ProductName); } }
        protected virtual string SetupFolderPath { get { return Path.Combine(ZenmeRixBinPath, "SETUP"); } }
        string InstallerPath { get { return Path.Combine(SetupFolderPath, InstallerFileName); } }
        string VersionToolPath
        {
            get
            {
                string versionToolFileName = STR_VersionToolFileName4;
                return Path.Combine(ZenmeRixBinPath, versionToolFileName);
            }
        }
        /// <summary>
        /// InstallDir comes from the "InstallDir" context parameter, or from the table if that is
        /// empty. For example, "C:\P" gives "C:\P\System\ZenmeRix\Bin".
        /// </summary>
        string ZenmeRixBinPath { get { return String.Format(@"{0}\System\{1}\{2}", InstallDir, "ZenmeRix", "Bin"); } }
        protected override string FeatureName { get { return "Generic Installer"; } }
        /// <summary>
        /// The uninstall switch is placed before the other arguments. ProductMainVersion comes from
        /// the context parameter if it is set, or else from FillProperties' Major.Minor of Version.
        /// </summary>
        ProcessStartInfo GetProcessStartInfo(InstallState state)
        {
            ProcessStartInfo info = new ProcessStartInfo(VersionToolPath);
            info.WindowStyle = ProcessWindowStyle.Hidden;
            string args = string.Empty;
            if (state == InstallState.UnInstall)
                AppendArg(ref args, "u", null);
            AppendArg(ref args, "InstallerPath", InstallerPath);
            AppendArg(ref args, "Version", ProductMainVersion);
            info.Arguments = args;
            return info;
        }
        /// <summary>
        /// The wait is capped at 3600000 ms, which is one hour. After that the Process object is
        /// disposed, which does not stop the tool, and the method returns. Any exception, such as a
        /// missing executable, is logged and swallowed, so installation carries on without the
        /// tool's result.
        /// </summary>
        void StartProcess(ProcessStartInfo info)
        {
            try
            {
                LogMessage("Parameters: {0}", info.Arguments);
                using (Process process = new Process())
                {
                    process.StartInfo = info;
                    process.Start();
                    process.WaitForExit(3600000);
                }
            }
            catch (System.Exception e)
            {
                LogException(e);
            }
        }
        void RunVersionTool(InstallState state)
        {
            ProcessStartInfo info = GetProcessStartInfo(state);
            StartProcess(info);
        }

        /// <summary>
        /// The nested installer gets this installer's Context, so it sees the same parameters and
        /// writes to the same log. Its Install runs its own FillProperties and its own
        /// configuration loop. A null installer skips the step. Exceptions are not caught here and
        /// reach InternalInstall, which logs them.
        /// </summary>
        void InstallCommonRegistryKeys()
        {
            LogEntry();
            try
            {
                LogMessage(String.Format("Generic installer: installing {0}", "Registry keys"));
                BaseRegistryKeysInstaller installer = RegistryKeyInstaller;
                if (installer == null)
                    return;
                installer.Context = Context;
                installer.Install(new Hashtable());
            }
            finally
            {
                LogExit();
            }
        }
        void UninstallCommonRegistryKeys()
        {
            LogEntry();
            try
            {
                LogMessage(String.Format("Generic installer: uninstalling {0}", "Registry keys"));
                BaseRegistryKeysInstaller installer = RegistryKeyInstaller;
                if (installer == null)
                    return;
                installer.Context = Context;
                installer.Uninstall(null);
            }
            finally
            {
                LogExit();
            }
        }
        /// <summary>
        /// Keys are written before the tool runs. UnInstallProduct reverses this order, so the
        /// tool's uninstall still finds the keys present.
        /// </summary>
        void InstallProduct()
        {
            InstallCommonRegistryKeys();
            RunVersionTool(InstallState.Install);
        }
        void UnInstallProduct()
        {
            RunVersionTool(InstallState.UnInstall);
            UninstallCommonRegistryKeys();
        }
        protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver)
        {
            LogEntry();
            try
            {
                LogMessage(String.Format("Generic installer: installing {0}", ProductName));
                InstallProduct();
            }
            finally
            {
                LogExit();
            }
        }
        protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver)
        {
            LogEntry();
            try
            {
                LogMessage(String.Format("Generic installer: uninstalling {0}", ProductName));
                UnInstallProduct();
            }
            finally
            {
                LogExit();
            }
        }
        protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver)
        {
            LogEntry();
            try
            {
                LogMessage(String.Format("Generic installer: rolling back {0}", ProductName));
                UnInstallProduct();
            }
            finally
            {
                LogExit();
            }
        }
    }
    #endregion

    #region InstallerBase
    /// <summary>
    /// Subclasses implement the three feature methods. They are called once for each configuration
    /// added through AddConfiguration, usually from the constructor, when Context is still null and
    /// nothing is logged.
    /// </summary>
    public abstract class InstallerBase : System.Configuration.Install.Installer
    {
        protected abstract void InstallFeature(VSConfiguration cfg, IDictionary stateSaver);

        protected abstract void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver);

        protected abstract void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver);

        protected abstract string FeatureName { get; }

        /// <summary>
        /// Frame 0 is this method and frame 1 is LogEntry or LogExit, so frame 2 is the method
        /// being traced. Called from anywhere else, it would name the wrong method.
        /// </summary>
        string GetProcName()
        {
            StackFrame sf = new StackFrame(2);
            return sf.GetMethod().Name;
        }

        /// <summary>
        /// Nothing is logged while Context is null. Args are formatted only when at least one is
        /// given, so a message with braces and no args is logged as written. Each line is the
        /// timestamp, the runtime type name (the subclass, not InstallerBase) and the message,
        /// separated by tabs.
        /// </summary>
        protected void LogMessage(string message, params string[] args)
        {
            try
            {
                if (Context != null)
                {
                    if (args != null && args.Length > 0)
                    {
                        message = String.Format(message, args);
                    }
                    string log = string.Format("{0}\t{1}\t{2}", DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss"), GetType().Name, message);
                    Context.LogMessage(log);
                }

            }
            catch (Exception ex)
            {
                LogException(ex);
                // Context is non-null here because the try does its work only inside the Context
                // check. The raw message and each arg are logged as-is, for example after a format
                // failure.
                Context.LogMessage(message);
                if (args != null)
                {
                    foreach (string arg in args)
                    {
                        Context.LogMessage(arg);
                    }
                }
            }
        }
        /// <summary>
        /// Each exception is logged in four labelled sections, and then the method recurses on
        /// InnerException until that is null. A chain of three nested exceptions therefore logs
        /// three blocks.
        /// </summary>
        protected void LogException(Exception e)
        {
            if (e == null)
                return;
            LogMessage("Exception:");
            LogMessage(e.ToString());
            LogMessage("Message:");
            LogMessage(e.Message);
            LogMessage("Source:");
            LogMessage(e.Source);
            LogMessage("StackTrace:");
            LogMessage(e.StackTrace);
            LogException(e.InnerException);
        }
        protected void LogEntry()
        {
            LogMessage(">\t" + GetProcName());
        }
        protected void LogExit()
        {
            LogMessage("<\t" + GetProcName());
        }

        /// <summary>
        /// This table holds fallback values filled by FillProperties. GetPropertyValue reads it
        /// only when the context parameter of the same name is missing or empty.
        /// </summary>
        private Dictionary<string, string> _Properties = new Dictionary<string, string>();
        private List<VSConfiguration> configurations = new List<VSConfiguration>();

        protected string LogFile { get { return GetPropertyValue("LogFile"); } }
        protected string InstallDir { get { return GetPropertyValue("InstallDir"); } }
        protected string DemosDir { get { return GetPropertyValue("DemosDir"); } }
        /// <summary>
        /// FillProperties never adds a "Version" entry, so this value can only come from the
        /// context parameter.
        /// </summary>
        protected string Version { get { return GetPropertyValue("Version"); } }
        protected int VersionID { get { return GetVersionID(Version); } }
        protected string Component { get { return GetPropertyValue("Component"); } }
        protected string DemosName { get { return GetPropertyValue("DemosName"); } }
        protected string ProductMainVersion { get { return GetPropertyValue("ProductMainVersion"); } }
        protected bool IsRollback { get; set; }

        /// <summary>
        /// The dictionary is cleared first, so a second call on the same instance refills it;
        /// each Internal* method calls it once.
        /// </summary>
        private void FillProperties()
        {
            _Properties.Clear();
            // The table has just been cleared, so InstallDir here can only come from the context
            // parameter.
            _Properties.Add("SETUPDIR", InstallDir);
            var version = GetProductVersion(Version);
            _Properties.Add("IDEVERSION", string.Format("{0}.{1}.{2}.0", version.Major, version.Minor, version.Build));
            _Properties.Add("ProductVersion", version.ToString());
            _Properties.Add("ProductMainVersion", string.Format("{0}.{1}", version.Major, version.Minor));
            _Properties.Add("VersionID", VersionID.ToString());
            _Properties.Add("VS2005", "1");
            _Properties.Add("VSORCAS", "1");
            _Properties.Add("AllUsers", "1");
            _Properties.Add("ShellDllPath", Path.Combine(Path.Combine(InstallDir, @"System\ZenmeRix\Bin"), "DevExpress.CodeRush.Shell.dll"));
            _Properties.Add("LoadBehavior", "1");
            _Properties.Add("InstallWizards", "1");
        }
        /// <summary>
        /// A null or empty name returns an empty string. If neither the context nor the table has
        /// the name, TryGetValue leaves val null, so the result is null, not empty.
        /// </summary>
        protected string GetPropertyValue(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return string.Empty;
            string val = GetContextParameter(propertyName);
            if (string.IsNullOrEmpty(val))
            {
                _Properties.TryGetValue(propertyName, out val);
            }
            return val;
        }
        /// <summary>
        /// Each [Name] is replaced, and the scan restarts from the first '[' each time, so brackets
        /// inside a replacement value are expanded too. An unknown name yields null, which
        /// concatenates as nothing, so "[X]" disappears. The scan stops at a '[' with no later ']'.
        /// For example, "Software\[ProductMainVersion]" with "15.2" becomes "Software\15.2".
        /// </summary>
        protected string ReplaceProperties(string file)
        {
            if (file == null || file.Length == 0)
                return string.Empty;
            int startIndex = file.IndexOf("[");
            if (startIndex < 0)
            {
                return file;
            }
            while (startIndex >= 0)
            {
                int endIndex = file.IndexOf("]", startIndex);
                if (endIndex < 0)
                    break;
                string before = file.Substring(0, startIndex);
                string keyPropertyName = file.Substring(startIndex + 1, endIndex - startIndex - 1);
                string after = file.Substring(endIndex + 1);
                string replacement = GetPropertyValue(keyPropertyName);
                file = before + replacement + after;
                startIndex = file.IndexOf("[");
            }
            return file;
        }
        private Version GetAssemblyVerson()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }
        protected Version GetProductVersion(string version)
        {
            Version result = new Version(version);
            if (result == null)
                result = GetAssemblyVerson();
            return result;
        }
        /// <summary>
        /// For example, "15.2" gives 15 * 10 + 2 = 152.
        /// </summary>
        protected int GetVersionID(string version)
        {
            var v = GetProductVersion(version);
            return v.Major * 10 + v.Minor;
        }
        /// <summary>
        /// Both a missing Context and a missing key give an empty string, which GetPropertyValue
        /// treats as "not set".
        /// </summary>
        private string GetContextParameter(string name)
        {
            if (Context == null)
                return string.Empty;
            if (!Context.Parameters.ContainsKey(name))
                return string.Empty;
            return Context.Parameters[name];
        }

        public InstallerBase()
        {
        }
        /// <summary>
        /// A configuration is kept only if its DTE ProgID key exists under HKCR. Adding the same
        /// configuration twice keeps both, so features run twice. An exception is logged, and the
        /// configuration is then not added.
        /// </summary>
        protected void AddConfiguration(VSConfiguration configuration)
        {
            LogEntry();
            try
            {
                LogMessage("Adding configuration: {0}", configuration.VersionString);
                if (!configuration.IsInstalled)
                {
                    LogMessage("Configuration is not installed skipping!");
                    return ;
                }
                LogMessage("Configuration is installed!");
                configurations.Add(configuration);
            }
            catch (Exception e)
            {
                LogException(e);
            }
            finally
            {
                LogExit();
            }
        }
        /// <summary>
        /// The caller passes a counter that normally starts at 0. An IOException waits one second
        /// and recurses. Traced from 0, there are three delete attempts, and the call at 3 logs the
        /// failure and returns without LogExit. Other exceptions are logged with no retry. The
        /// delete is recursive.
        /// </summary>
        protected void DeleteFolder(string folderName, ref int attemptsCount)
        {
            LogEntry();
            if (attemptsCount > 2)
            {
                LogMessage(string.Format("Unable to delete folder: {0}", folderName));
                return;
            }
            else
            {
                attemptsCount++;
                try
                {
                    if (Directory.Exists(folderName))
                        Directory.Delete(folderName, true);
                }
                catch (IOException)
                {
                    Thread.Sleep(1000);
                    DeleteFolder(folderName, ref attemptsCount);
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
            }
            LogExit();
        }
        /// <summary>
        /// Any exception from FillProperties or from a feature is logged and swallowed. The
        /// remaining configurations are skipped, and the failure does not reach Install's caller.
        /// </summary>
        void InternalInstall(IDictionary stateSaver)
        {
            LogEntry();
            try
            {
                FillProperties();
                foreach (VSConfiguration currentConfiguration in configurations)
                {
                    LogMessage("currentConfiguration={0}", currentConfiguration.VersionString);
                    LogMessage("Installing {0}", FeatureName);
                    InstallFeature(currentConfiguration, stateSaver);
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            finally
            {
                LogExit();
            }
        }
        void InternalUninstall(IDictionary savedState)
        {
            LogEntry();
            try
            {
                FillProperties();
                foreach (VSConfiguration currentConfiguration in configurations)
                {
                    LogMessage("currentConfiguration={0}", currentConfiguration.VersionString);
                    LogMessage("Uninstalling {0}", FeatureName);
                    UninstallFeature(currentConfiguration, savedState);
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            finally
            {
                LogExit();
            }
        }
        void InternalRollback(IDictionary savedState)
        {
            LogEntry();
            try
            {
                FillProperties();
                foreach (VSConfiguration currentConfiguration in configurations)
                {
                    LogMessage("currentConfiguration={0}", currentConfiguration.VersionString);
                    LogMessage("Rollbacking {0}", FeatureName);
                    RollbackFeature(currentConfiguration, savedState);
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            finally
            {
                LogExit();
            }
        }
        /// <summary>
        /// base.Install does the framework's own work first, including its events and nested
        /// installers. Only then do this class's features run.
        /// </summary>
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            LogEntry();
            base.Install(stateSaver);
            InternalInstall(stateSaver);
            LogExit();
        }
        /// <summary>
        /// Rollback sets IsRollback and then takes the uninstall path, so UninstallFeature, not
        /// RollbackFeature, runs for each configuration.
        /// </summary>
        public override void Rollback(System.Collections.IDictionary savedState)
        {
            LogEntry();
            IsRollback = true;
            base.Rollback(savedState);
            InternalUninstall(savedState);
            LogExit();
        }
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            LogEntry();
            base.Uninstall(savedState);
            InternalUninstall(savedState);
            LogExit();
        }
        protected List<VSConfiguration> Configurations { get { return configurations; } }
    }
    #endregion

    #region CollectionBaseWithInsertRange
    /// <summary>
    /// Single-argument Insert and InsertRange put items at index 0, so InsertRange prepends c in
    /// its own order. All writes go to InnerList directly, so CollectionBase's OnInsert and
    /// OnValidate hooks are not raised.
    /// </summary>
    public class CollectionBaseWithInsertRange : System.Collections.CollectionBase
    {
        #region InsertRange(ICollection c)
        public void InsertRange(ICollection c)
        {
            InnerList.InsertRange(0, c);
        }
        #endregion
        #region Insert(T o)
        public void Insert(object o)
        {
            Insert(0, o);
        }
        #endregion
        #region Insert(int pos, T o)
        public void Insert(int pos, object o)
        {
            InnerList.Insert(pos, o);
        }
        #endregion
        #region AddRange(ICollection c)
        public void AddRange(ICollection c)
        {
            InnerList.AddRange(c);
        }
        #endregion
    }
    #endregion

    #region Properties
    /// <summary>
    /// A token is "[" followed by letters, digits or underscores and then "]". FindProperty(Match)
    /// passes m.Value with its brackets, so a Property's Name must include them, e.g. Name "[Sub]".
    /// The first Property with a matching name wins, and its value is expanded again. A token with
    /// no match is returned unchanged. For example, [Root]="Software\[Sub]" and [Sub]="A" turn
    /// "[Root]\B" into "Software\A\B".
    /// </summary>
    public class Properties : CollectionBaseWithInsertRange
    {
        private const string regularExpression = "\\[[0-9a-zA-Z_]*\\]";

        public Property this[int index] { get { return (InnerList[index] as Property); } }

        public void Add(Property item)
        {
            InnerList.Add(item);
        }
        public string FindProperty(Match m)
        {
            return FindProperty(m.Value);
        }
        public string FindProperty(string propertyName)
        {
            Regex regex = new Regex(regularExpression);
            foreach (Property item in this)
            {
                if (item.Name == propertyName)
                {
                    return regex.Replace(item.Value, FindProperty);
                }
            }
            return propertyName;
        }
        public string Process(string line)
        {
            Regex regex = new Regex(regularExpression);
            return regex.Replace(line, FindProperty);
        }
    }
    #endregion

    #region Property
    public class Property
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string Value;
    }
    #endregion

    #region RegistryItems
    /// <summary>
    /// The constructor runs before XmlSerializer sets attributes, so Type stays String when the XML
    /// omits it.
    /// </summary>
    public class RegistryItem
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string Value;
        [XmlAttribute]
        public RegistryItemKind Type;
        public RegistryItem()
        {
            Type = RegistryItemKind.String;
        }
    }
    public class RegistryItems : CollectionBaseWithInsertRange
    {
        public RegistryItem this[int index] { get { return (RegistryItem)InnerList[index]; } }

        public void Add(RegistryItem item)
        {
            InnerList.Add(item);
        }
    }
    #endregion

    #region RegistryEntry
    public class RegistryEntry
    {
        [XmlAttribute]
        public string RootKey;
        [XmlAttribute]
        public string Key;
        [XmlAttribute]
        public bool CheckSiblingVersions;
        /// <summary>
        /// XmlElement places RegistryItem elements directly under the entry, without a wrapper
        /// element.
        /// </summary>
        [XmlElement(ElementName = "RegistryItem")]
        public RegistryItem[] RegistryItems;
    }
    #endregion

    #region RegistryEntryItems
    public class RegistryEntryItems : CollectionBaseWithInsertRange
    {
        public void Add(RegistryEntry item)
        {
            InnerList.Add(item);
        }
        /// <summary>
        /// Entries are rewritten in place. A second call on the same objects sees already expanded
        /// text, and tokens left unmatched stay bracketed for later expansion.
        /// </summary>
        public void FillProperties(Properties properties)
        {
            foreach (RegistryEntry entry in this)
            {
                entry.RootKey = properties.Process(entry.RootKey);
                entry.Key = properties.Process(entry.Key);
                if (entry.RegistryItems != null)
                    foreach (RegistryItem ri in entry.RegistryItems)
                    {
                        ri.Name = properties.Process(ri.Name);
                        ri.Value = properties.Process(ri.Value);
                    }
            }
        }
        public RegistryEntry this[int index] { get { return (RegistryEntry)List[index]; } }
    }
    #endregion

    #region RegistryKeysDocument
    /// <summary>
    /// XmlSerializer maps the root element to this type by default. Properties and RegistryKeys
    /// become wrapper elements, whose children are named Property and RegistryEntry.
    /// </summary>
    public class RegistryKeysDocument
    {
        [XmlArrayItem(Type = typeof(Property))]
        public Properties Properties;
        [XmlArrayItem(Type = typeof(RegistryEntry))]
        public RegistryEntryItems RegistryKeys;

        public void ProcessProperties()
        {
            RegistryKeys.FillProperties(Properties);
        }

        /// <summary>
        /// The string is parsed as element content with a fresh namespace manager. XmlResolver is
        /// null, so external resources referenced in the markup are not fetched.
        /// </summary>
        public static RegistryKeysDocument DeserializeString(string resource)
        {
                var nameTable = new NameTable();
                var nsManager = new XmlNamespaceManager(nameTable);
                var parserContext = new XmlParserContext(null, nsManager, null, XmlSpace.None);
                var reader = new XmlTextReader(resource, XmlNodeType.Element, parserContext);
                reader.XmlResolver = null;

                var serializer = new XmlSerializer(typeof(RegistryKeysDocument));
                return (RegistryKeysDocument)serializer.Deserialize(reader);
        }
    }
    #endregion

    #region BaseRegistryKeysInstaller
    /// <summary>
    /// Text gets two substitution passes. ProcessProperties first applies the document's own
    /// Properties, and then ReplaceProperties fills any brackets left from context parameters and
    /// the property table.
    /// </summary>
    public abstract class BaseRegistryKeysInstaller : InstallerBase
    {
        protected override string FeatureName { get { return "RegistryKeys"; } }
        /// <summary>
        /// Bool uses bool.Parse, which accepts True or False in any case and throws otherwise.
        /// SetValue stores a bool as text. Integer uses Convert.ToInt32, which turns null into 0,
        /// and is stored as a DWORD. All other kinds return null, which SetValue then rejects, and
        /// the catch in InstallRegistryEntry handles that.
        /// </summary>
        protected object ConvertKeyType(string val, RegistryItemKind type)
        {
            switch (type)
            {
                case RegistryItemKind.Bool:
                    return bool.Parse(val);
                case RegistryItemKind.Integer:
                    return Convert.ToInt32(val);
                case RegistryItemKind.String:
                    return val;
            }
            return null;
        }
        /// <summary>
        /// Only one leading backslash is removed, e.g. "\Software\X" becomes "Software\X".
        /// </summary>
        string RemoveTrailingBackSlash(string input)
        {
            if (input.StartsWith("\\"))
                return input.Substring(1);
            return input;
        }
        /// <summary>
        /// Matching is case-sensitive. Any other RootKey, including null, "hklm" or an HKCU name,
        /// falls back to HKLM.
        /// </summary>
        RegistryKey GetRegistryRoot(RegistryEntry entry)
        {
            switch (entry.RootKey)
            {
                case "HKLM":
                case "HKEY_LOCAL_MACHINE":
                    return Registry.LocalMachine;
                case "HKCR":
                case "HKEY_CLASSES_ROOT":
                    return Registry.ClassesRoot;
            }
            return Registry.LocalMachine;
        }
        /// <summary>
        /// CreateSubKey opens an existing key or creates it, and SetValue overwrites existing
        /// values. Any exception is logged with the key and abandons this entry's remaining values,
        /// but later entries still run. The log joins the root's name and the key with no
        /// separator.
        /// </summary>
        protected void InstallRegistryEntry(RegistryEntry entry)
        {
            RegistryKey newRegistryKey = null;
            string processedEntry = "";
            processedEntry = ReplaceProperties(entry.Key);
            processedEntry = RemoveTrailingBackSlash(processedEntry);
            try
            {
                RegistryKey root = GetRegistryRoot(entry);
                newRegistryKey = root.CreateSubKey(processedEntry);
                LogMessage(String.Format("Creating key: {0}{1}", root, processedEntry));
                if (entry.RegistryItems != null)
                    foreach (RegistryItem registryKeyValue in entry.RegistryItems)
                    {
                        string processedRegistryKeyValueName = ReplaceProperties(registryKeyValue.Name);
                        object processedRegistryKeyValue = ConvertKeyType(ReplaceProperties(registryKeyValue.Value), registryKeyValue.Type);
                        LogMessage(String.Format("Setting value :{0}-{1}", processedRegistryKeyValueName, processedRegistryKeyValue));
                        newRegistryKey.SetValue(processedRegistryKeyValueName, processedRegistryKeyValue);
                    }
            }
            catch (Exception e)
            {
                LogMessage(e.Message + "\nKey=" + processedEntry);
            }
            finally
            {
                if (newRegistryKey != null)
                    newRegistryKey.Close();
            }
        }
        /// <summary>
        /// Listed values are deleted, and missing ones are ignored. The key itself is removed only
        /// when it is left with no subkeys and no values, and parent keys are left in place. If the
        /// key does not exist, OpenSubKey returns null, the next member access throws, and the
        /// catch logs it and moves on.
        /// </summary>
        protected void UnInstallRegistryEntry(RegistryEntry entry)
        {
            if (entry == null)
                return;
            RegistryKey existingRegistryKey = null;
            string processedEntry = "";
            processedEntry = ReplaceProperties(entry.Key);
            processedEntry = RemoveTrailingBackSlash(processedEntry);
            try
            {
                RegistryKey root = GetRegistryRoot(entry);
                existingRegistryKey = root.OpenSubKey(processedEntry, true);
                if (entry.RegistryItems != null)
                    foreach (RegistryItem registryItem in entry.RegistryItems)
                    {
                        existingRegistryKey.DeleteValue(ReplaceProperties(registryItem.Name), false);
                    }
                if (existingRegistryKey.SubKeyCount == 0 && existingRegistryKey.ValueCount == 0)
                {
                    existingRegistryKey.Close();
                    root.DeleteSubKey(processedEntry);
                }
                else
                {
                    existingRegistryKey.Close();
                }
            }
            catch (Exception e)
            {
                LogMessage(e.Message + "\nKey=" + entry.Key);
            }
            finally
            {
                if (existingRegistryKey != null)
                    existingRegistryKey.Close();
            }
        }
        /// <summary>
        /// ProcessProperties changes the document in place before any entry is written.
        /// </summary>
        protected void InstallRegistryDocument(RegistryKeysDocument doc)
        {
            doc.ProcessProperties();
            foreach (RegistryEntry registryEntry in doc.RegistryKeys)
            {
                InstallRegistryEntry(registryEntry);
            }
        }
        protected void UnInstallRegistryDocument(RegistryKeysDocument doc)
        {
            doc.ProcessProperties();
            foreach (RegistryEntry registryEntry in doc.RegistryKeys)
            {
                UnInstallRegistryEntry(registryEntry);
            }
        }
        protected abstract RegistryKeysDocument[] RegistryKeysDocuments { get; }
        public void InstallRegistryDocuments()
        {
            RegistryKeysDocument[] docs = RegistryKeysDocuments;
            foreach (RegistryKeysDocument doc in docs)
            {
                InstallRegistryDocument(doc);
            }
        }
        public void UnInstallRegistryDocuments()
        {
            RegistryKeysDocument[] docs = RegistryKeysDocuments;
            foreach (RegistryKeysDocument doc in docs)
            {
                UnInstallRegistryDocument(doc);
            }
        }
        /// <summary>
        /// The same documents are written for each configuration, because cfg plays no part in
        /// them.
        /// </summary>
        protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver)
        {
            LogEntry();
            try
            {
                LogMessage("Installing registry keys!");
                InstallRegistryDocuments();
            }
            finally
            {
                LogExit();
            }
        }
        protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver)
        {
            LogEntry();
            try
            {
                LogMessage("Uninstalling registry keys!");
                UnInstallRegistryDocuments();
            }
            finally
            {
                LogExit();
            }
        }
        protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver)
        {
            LogEntry();
            try
            {
                LogMessage("Rolling back  registry keys installation!");
                UnInstallRegistryDocuments();
            }
            finally
            {
                LogExit();
            }
        }

    }
    #endregion

    #region ResourceUtils
    public static class ResourceUtils
    {
        public static void SaveStringToFile(string text, string fileName)
        {
            using (System.IO.StreamWriter outfile = new System.IO.StreamWriter(fileName))
            {
                outfile.WriteLine(text);
            }
        }
        /// <summary>
        /// The whole resource is read in one call and decoded as ASCII, so any byte above 0x7F
        /// becomes '?'. The name must be the full manifest resource name.
        /// </summary>
        public static string GetResourceFileAsString(string resource)
        {
            System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);
            try
            {
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                return new string(System.Text.Encoding.ASCII.GetChars(buffer));
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// The target folder is created if needed. Attributes on an existing file are reset to
        /// Normal so that FileMode.Create can overwrite a read-only file. The copy moves 1 KB
        /// chunks until Read returns 0.
        /// </summary>
        public static void CopyStreamToFile(string filePath, System.IO.Stream sourceStream)
        {
            string directoryName = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directoryName))
                Directory.CreateDirectory(directoryName);
            if (System.IO.File.Exists(filePath))
                System.IO.File.SetAttributes(filePath, System.IO.FileAttributes.Normal);
            using (System.IO.FileStream targetStream = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                int bytesRead = 0;
                byte[] buffer = new byte[1024];
                do
                {
                    bytesRead = sourceStream.Read(buffer, 0, buffer.Length);
                    if (bytesRead < 0)
                        return;
                    targetStream.Write(buffer, 0, bytesRead);
                }
                while (bytesRead > 0);
            }
        }
        /// <summary>
        /// A missing resource makes this return with nothing written. Otherwise the stream is
        /// disposed after the copy.
        /// </summary>
        public static void ExtractResourceStream(Assembly assembly, string resourceName, string path)
        {
            Stream stm = assembly.GetManifestResourceStream(resourceName);
            if (stm == null)
                return;
            using (stm)
            {
                CopyStreamToFile(path, stm);
            }
        }
        /// <summary>
        /// This follows the same steps as RegistryKeysDocument.DeserializeString, for any
        /// serializable type.
        /// </summary>
        public static T LoadXmlScript<T>(string resource)
        {
            var nameTable = new NameTable();
            var nsManager = new XmlNamespaceManager(nameTable);
            var parserContext = new XmlParserContext(null, nsManager, null, XmlSpace.None);
            var reader = new XmlTextReader(resource, XmlNodeType.Element, parserContext);
            reader.XmlResolver = null;

            var serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(reader);

        }
    }
    #endregion

    #region VSConfigurations

    /// <summary>
    /// All paths are relative to HKLM. For version "14.0", RegistryKey is
    /// Software\Microsoft\VisualStudio\14.0, and AddinsRegistryKey adds \Addins to it. IsInstalled
    /// is true when the DTE ProgID key opens under HKCR.
    /// </summary>
    public abstract class VSConfiguration
    {
        public string RegistryKey { get { return @"Software\Microsoft\VisualStudio\" + VersionString; } }
        public string AssemblyFoldersRegistryKey { get { return @"Software\Microsoft\.NETFramework\AssemblyFolders\DevExpress.Net"; } }
        public string AssemblyFoldersVersionedRegistryKey { get { return RegistryKey + @"\AssemblyFolders"; } }
        public string ProjectsRegistryKey { get { return RegistryKey + @"\Projects"; } }
        public bool IsInstalled { get { using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(DTEProgID)) return key != null; } }
        public string AddinsRegistryKey { get { return RegistryKey + @"\Addins"; } }
        /// <summary>
        /// A missing key gives an empty string. An existing key without an InstallDir value still
        /// gives "\", because null concatenates as nothing. With an empty result, VsixInstaller is
        /// just the relative "VSIXInstaller.exe".
        /// </summary>
        public string InstallDir
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryKey))
                {
                    if (key != null)
                        return key.GetValue("InstallDir") + @"\";
                    else
                        return String.Empty;
                }
            }
        }

        public string VsixInstaller { get { return Path.Combine(InstallDir, "VSIXInstaller.exe"); } }
        public bool HasVsixInstaller { get { return File.Exists(VsixInstaller); } }


        public string AllUsersExtensionsFolder { get { return Path.Combine(InstallDir, @"Extensions"); } }

        public abstract string ParameterName { get; }
        public abstract string VersionString { get; }
        public abstract string WizardAppIDString { get; }
        public abstract string DTEProgID { get; }
    }
    /// <summary>
    /// The four strings are copied from the first installed configuration in the order given. The
    /// defaults are tried from 10.0 to 14.0, so the lowest installed version wins. If none is
    /// installed, all four strings stay empty.
    /// </summary>
    public class VSConfigurationCommon : VSConfiguration
    {
        string _DTEProgID = String.Empty;
        string _ParameterName = String.Empty;
        string _VersionString = String.Empty;
        string _WizardAppIDString = String.Empty;
        public VSConfigurationCommon() : this(new VSConfiguration[] { new VSConfiguration100(), new VSConfiguration110(), new VSConfiguration120(), new VSConfiguration140() }) { }
        public VSConfigurationCommon(params VSConfiguration[] configs)
        {
            foreach (VSConfiguration config in configs)
            {
                if (config.IsInstalled)
                {
                    _ParameterName = config.ParameterName;
                    _VersionString = config.VersionString;
                    _WizardAppIDString = config.WizardAppIDString;
                    _DTEProgID = config.DTEProgID;
                    break;
                }
            }
        }
        public override string ParameterName { get { return _ParameterName; } }
        public override string VersionString { get { return _VersionString; } }
        public override string WizardAppIDString { get { return _WizardAppIDString; } }
        public override string DTEProgID { get { return _DTEProgID; } }
    }
    public class VSConfiguration100 : VSConfiguration
    {
        public override string ParameterName { get { return "VS2010"; } }
        public override string VersionString { get { return "10.0"; } }
        public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine.10.0"; } }
        public override string DTEProgID { get { return "VisualStudio.DTE.10.0"; } }
    }
    public class VSConfiguration110 : VSConfiguration
    {
        public override string ParameterName { get { return "VS2011"; } }
        public override string VersionString { get { return "11.0"; } }
        public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine.11.0"; } }
        public override string DTEProgID { get { return "VisualStudio.DTE.11.0"; } }
    }
    public class VSConfiguration120 : VSConfiguration
    {
        public override string ParameterName { get { return "VS2012"; } }
        public override string VersionString { get { return "12.0"; } }
        public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine.12.0"; } }
        public override string DTEProgID { get { return "VisualStudio.DTE.12.0"; } }
    }
    public class VSConfiguration140 : VSConfiguration
    {
        public override string ParameterName { get { return "VS2015"; } }
        public override string VersionString { get { return "14.0"; } }
        public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine.14.0"; } }
        public override string DTEProgID { get { return "VisualStudio.DTE.14.0"; } }
    }

    #endregion

    #region enums

    public enum InstallAction { Install, Uninstall }
    public enum InstallState { Install, UnInstall }
    /// <summary>
    /// ConvertKeyType handles only Bool, Integer and String. Any other kind yields a null value.
    /// </summary>
    public enum RegistryItemKind { Binary, Bool, Currency, Date, DateTime, ExpandString, Float, Integer, String, Time }
    #endregion
}
