using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using Microsoft.Win32;

namespace DevExpress.Package.Installer
{
    /// <summary>
    /// Base of the package's installers. Runs the feature once for each installed IDE
    /// configuration when CanInstall or CanUnInstall allow it, resolves [Name] tokens from the
    /// context parameters and the properties added with AddProperty, and records each installer
    /// assembly under RegistryProductKey so that the last installer to be uninstalled cleans up.
    /// Errors are logged through the install context and not rethrown.
    /// </summary>
    public abstract class BasePackageInstaller : System.Configuration.Install.Installer
    {
        readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        readonly List<VSConfiguration> configurations = new List<VSConfiguration>();

        protected abstract void InstallFeature(VSConfiguration cfg, IDictionary stateSaver);
        protected abstract void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver);
        protected abstract void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver);
        protected abstract string FeatureName { get; }
        protected abstract string RegistryProductKey { get; }

        #region Log
        /// <summary>
        /// Frame 2 skips this method and LogEntry or LogExit, naming the method that called those.
        /// </summary>
        string GetProcName()
        {
            return new StackFrame(2).GetMethod().Name;
        }
        /// <summary>
        /// Writes nothing before Context is set.
        /// </summary>
        protected void LogMessage(string message, params object[] args)
        {
            if (Context == null)
                return;
            if (args != null && args.Length > 0)
                message = string.Format(message, args);
            Context.LogMessage(string.Format("{0}\t{1}\t{2}", DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss"), GetType().Name, message));
        }
        protected void LogException(Exception e)
        {
            if (e == null)
                return;
            LogMessage("Exception:");
            LogMessage(e.ToString());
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
        #endregion

        #region Properties
        protected void AddProperty(string name, string value)
        {
            properties[name] = value;
        }
        /// <summary>
        /// A context parameter wins over an added property; an unknown name gives null.
        /// </summary>
        protected string GetPropertyValue(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            if (Context != null && Context.Parameters.ContainsKey(name) && !string.IsNullOrEmpty(Context.Parameters[name]))
                return Context.Parameters[name];
            string value;
            properties.TryGetValue(name, out value);
            return value;
        }
        /// <summary>
        /// Replaces each [Name] token by its value, which is expanded in turn: "[IdeVersion]Exp"
        /// gives "14.0Exp". A token with no value is left as it is.
        /// </summary>
        protected internal string ReplaceProperties(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            int start = text.IndexOf('[');
            while (start >= 0)
            {
                int end = text.IndexOf(']', start);
                if (end < 0)
                    break;
                string value = GetPropertyValue(text.Substring(start + 1, end - start - 1));
                if (value == null)
                {
                    start = text.IndexOf('[', end);
                    continue;
                }
                text = text.Substring(0, start) + value + text.Substring(end + 1);
                start = text.IndexOf('[', start);
            }
            return text;
        }
        #endregion

        #region Configurations
        /// <summary>
        /// Only IDE versions that are installed are added.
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
                    return;
                }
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
        protected List<VSConfiguration> Configurations { get { return configurations; } }
        #endregion

        #region Registered installers
        /// <summary>
        /// Each installer is a value of the product key named by this pattern and holding the
        /// installer's path.
        /// </summary>
        protected string InstallerNamePattern { get { return "Installer_{0}"; } }
        protected string InstallerAssemblyLocation { get { return GetType().Assembly.Location; } }
        protected string GetInstallerKeyNameByPath(string path)
        {
            return string.Format(InstallerNamePattern, path);
        }
        protected bool IsInstallerAlreadyRegistered(string path)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryProductKey))
                return key != null && key.GetValue(GetInstallerKeyNameByPath(path)) != null;
        }
        protected void RegisterInstaller(string path)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryProductKey))
                key.SetValue(GetInstallerKeyNameByPath(path), path);
        }
        #endregion

        #region Installation
        protected virtual bool CanInstall()
        {
            return true;
        }
        protected virtual bool CanUnInstall()
        {
            return true;
        }
        /// <summary>
        /// Installs the feature and records this installer.
        /// </summary>
        protected virtual void InstallCore(VSConfiguration cfg, IDictionary stateSaver)
        {
            InstallFeature(cfg, stateSaver);
            if (!IsInstallerAlreadyRegistered(InstallerAssemblyLocation))
                RegisterInstaller(InstallerAssemblyLocation);
        }
        protected virtual void UninstallCore(VSConfiguration cfg, IDictionary stateSaver)
        {
            UninstallFeature(cfg, stateSaver);
        }
        protected virtual void Uninstall(VSConfiguration cfg, IDictionary stateSaver)
        {
            if (CanUnInstall())
                UninstallCore(cfg, stateSaver);
        }
        protected virtual void Rollback(VSConfiguration cfg, IDictionary stateSaver)
        {
            RollbackFeature(cfg, stateSaver);
        }
        protected virtual void InternalInstall(IDictionary stateSaver)
        {
            LogEntry();
            try
            {
                foreach (VSConfiguration cfg in configurations)
                {
                    LogMessage("currentConfiguration={0}", cfg.VersionString);
                    if (!CanInstall())
                    {
                        LogMessage("Can't install {0}", FeatureName);
                        continue;
                    }
                    LogMessage("Installing {0}", FeatureName);
                    InstallCore(cfg, stateSaver);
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
                foreach (VSConfiguration cfg in configurations)
                {
                    LogMessage("currentConfiguration={0}", cfg.VersionString);
                    LogMessage("Uninstalling {0}", FeatureName);
                    Uninstall(cfg, savedState);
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
                foreach (VSConfiguration cfg in configurations)
                {
                    LogMessage("currentConfiguration={0}", cfg.VersionString);
                    LogMessage("Rolling back {0}", FeatureName);
                    Rollback(cfg, savedState);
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
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            InternalInstall(stateSaver);
        }
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            InternalUninstall(savedState);
        }
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
            InternalRollback(savedState);
        }
        #endregion
    }
}
