/*
 * Installs and removes a product's registry entries and companion assemblies as one feature of a
 * package installer. Subclasses supply registry documents, and each document is walked entry by
 * entry: every entry opens or creates a key under HKLM or HKCR and writes typed values, while
 * uninstall and rollback delete those values and prune keys left empty. Install copies the listed
 * assemblies from beside the running installer into a destination folder, runs the base install,
 * then stores the current version under Software\DevExpress\<product>. Uninstall first records
 * older 10.1/10.2 installers found on disk, and leaves files and registry data in place while
 * another registered installer file still exists. Almost every step logs entry and exit, and
 * catches exceptions to log them instead of rethrowing.
 */
using Microsoft.Win32;

using System;
using DevExpress.ZenmeRix.Installer;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace DevExpress.Package.Installer
{
    /// <summary>
    /// Subclasses drive every step through the abstract members: product name, main assembly name,
    /// file list, folders and registry documents.
    /// </summary>
    public abstract class BaseRegistryKeysInstaller : BasePackageInstaller
    {
        /// <summary>
        /// Fallback returned whenever a version can't be loaded or read, so version comparisons
        /// never receive null.
        /// </summary>
        readonly Version emptyVersion = new Version(0, 0, 0, 0);

        protected abstract string MainAssemblyPartialName { get; }
        protected abstract string RegistryProductName { get; }
        protected abstract string[] AssemblyFileNames { get; }
        protected abstract string InstallationFolderName { get; }
        protected abstract string DestinationFolderPath { get; }
        internal abstract RegistryKeysDocument[] RegistryKeysDocuments { get; }

        /// <summary>
        /// InstallCore copies assemblies only while this returns true; a subclass can override it
        /// to skip copying.
        /// </summary>
        protected virtual bool AssemblyMustBeCopied { get { return true; } }

        #region RegistryKeys

        protected string RegistryDevExpressKey { get { return @"Software\DevExpress\"; } }
        /// <summary>
        /// For example, a RegistryProductName of "X" gives Software\DevExpress\X, which the version
        /// and installer-record code opens under HKLM.
        /// </summary>
        protected override string RegistryProductKey { get { return RegistryDevExpressKey + RegistryProductName; } }
        protected override string FeatureName { get { return "RegistryKeys"; } }

        /// <summary>
        /// Bool goes through Boolean.Parse, which accepts "true"/"false" in any case and throws
        /// FormatException otherwise. Integer goes through Convert.ToInt32, which also throws on
        /// non-numeric text. Any other kind yields null.
        /// </summary>
        protected object ConvertKeyType(string val, RegistryItemKind type)
        {
            switch (type)
            {
                case RegistryItemKind.Bool:
                    return Boolean.Parse(val);
                case RegistryItemKind.Integer:
                    return Convert.ToInt32(val);
                case RegistryItemKind.String:
                    return val;
                default: return null;
            }
        }

        /// <summary>
        /// Strips one leading backslash only, so "\Software\A" becomes "Software\A"; a trailing
        /// backslash or a second leading one is kept.
        /// </summary>
        string RemoveTrailingBackSlash(string input)
        {
            if (input.StartsWith(@"\"))
                return input.Substring(1);
            else
                return input;
        }

        /// <summary>
        /// Only these two hives are recognised; any other RootKey text, including null, falls back
        /// to HKLM.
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
                default:
                    return Registry.LocalMachine;
            }
        }
        /// <summary>
        /// Each entry is handled on its own. Any failure while opening the key or writing a value
        /// is caught and logged here, so the caller goes on with the next entry.
        /// </summary>
        protected void InstallRegistryEntry(RegistryEntry entry)
        {
            LogEntry();
            try
            {
                RegistryKey subkey = null;
                string key = entry.Key;
                key = RemoveTrailingBackSlash(key);
                LogMessage("EntryKey: {0}", key);
                try
                {
                    RegistryKey root = GetRegistryRoot(entry);
                    // CreateSubKey opens an existing key or creates the full path, and returns it
                    // writable either way.
                    subkey = root.CreateSubKey(key);
                    if (entry.RegistryItems != null)
                    {
                        foreach (RegistryItem items in entry.RegistryItems)
                        {
                            // A FormatException from a bad bool or integer ends this entry at its
                            // current item, so items after it are not written.
                            object val = ConvertKeyType(items.Value, items.Type);
                            if (val == null)
                                LogMessage("Setting Value: {0} to null", items.Name);
                            else
                                LogMessage("Setting Value: {0} to {1}", items.Name, val.ToString());
                            // A value spelled as this marker in the document is stored as an empty
                            // string; the log line above still shows the marker.
                            if (val.ToString() == "%empty_string%")
                                val = string.Empty;
                            // SetValue picks the registry kind from the .NET type: Int32 becomes a
                            // DWORD, while strings and booleans are stored as string values.
                            subkey.SetValue(items.Name, val);
                        }
                    }
                    subkey.Close();
                }
                catch (Exception ex)
                {
                    // The key handle is released on the failure path too; the error is logged with
                    // the key path and not rethrown.
                    if (subkey != null)
                        subkey.Close();
                    LogMessage(ex.Message + "\nKey=" + key);
                }
            }
            finally
            {
                LogExit();
            }
        }
        /// <summary>
        /// Deletes the listed values from an existing key, then deletes the key itself when nothing
        /// foreign is left in it; errors are logged and swallowed.
        /// </summary>
        protected void UnInstallRegistryEntry(RegistryEntry entry)
        {
            if (entry == null) return;
            LogEntry();
            try
            {
                RegistryKey subkey;
                string key = entry.Key;
                key = RemoveTrailingBackSlash(key);
                try
                {
                    RegistryKey root = GetRegistryRoot(entry);
                    // The key is opened writable because values and possibly the key itself are
                    // deleted below.
                    subkey = root.OpenSubKey(key, true);
                    bool hasEmpties = false;
                    if (entry.RegistryItems != null)
                    {
                        foreach (RegistryItem items in entry.RegistryItems)
                        {
                            // An empty name addresses the key's default value; it is not deleted,
                            // only noted for the emptiness test below.
                            if (string.IsNullOrEmpty(items.Name))
                            {
                                hasEmpties = true;
                                continue;
                            }
                            // Passing false means a value that is already gone raises no error.
                            subkey.DeleteValue(items.Name, false);
                        }
                    }
                    // For example, with no subkeys and only the default value left, ValueCount is
                    // 1 and hasEmpties is true, so the key is deleted. If one unlisted value
                    // remains, the key is kept.
                    if (subkey.SubKeyCount == 0 && (subkey.ValueCount == 0 || ((subkey.ValueCount == 1) && hasEmpties)))
                    {
                        // The handle is closed before the key is deleted through its root;
                        // DeleteSubKey succeeds here because the test above found no subkeys.
                        subkey.Close();
                        root.DeleteSubKey(key);
                    }
                    else
                    {
                        subkey.Close();
                    }
                }
                catch (Exception ex)
                {
                    LogMessage(ex.Message + "\nKey=" + entry.Key);
                }
            }
            finally
            {
                LogExit();
            }
        }
        /// <summary>
        /// ProcessProperties is called with this installer before the document's RegistryKeys are
        /// enumerated, in both the install and uninstall paths.
        /// </summary>
        protected void InstallRegistryDocument(RegistryKeysDocument doc)
        {
            LogEntry();
            try
            {
                doc.ProcessProperties(this);
                foreach (RegistryEntry entry in doc.RegistryKeys)
                {
                    InstallRegistryEntry(entry);
                }
            }
            finally
            {
                LogExit();
            }
        }
        protected void UnInstallRegistryDocument(RegistryKeysDocument doc)
        {
            LogEntry();
            try
            {
                doc.ProcessProperties(this);
                foreach (RegistryEntry entry in doc.RegistryKeys)
                {
                    UnInstallRegistryEntry(entry);
                }
            }
            finally
            {
                LogExit();
            }
        }
        /// <summary>
        /// Documents are processed in array order. Entry-level failures are already swallowed, but
        /// an exception from ProcessProperties has no catch here or in InstallRegistryDocument and
        /// reaches the caller.
        /// </summary>
        public void InstallRegistryDocuments()
        {
            LogEntry();
            try
            {
                foreach (RegistryKeysDocument document in RegistryKeysDocuments)
                {
                    InstallRegistryDocument(document);
                }
            }
            finally
            {
                LogExit();
            }
        }

        public void UnInstallRegistryDocuments()
        {
            LogEntry();
            try
            {
                foreach (RegistryKeysDocument document in RegistryKeysDocuments)
                {
                    UnInstallRegistryDocument(document);
                }
            }
            finally
            {
                LogExit();
            }
        }
        /// <summary>
        /// Installing this feature means writing every registry document.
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

        /// <summary>
        /// Rollback does the same work as uninstall: it removes the values listed in every
        /// document.
        /// </summary>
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
        #endregion

        private Version EmptyVersion { get { return emptyVersion; } }
        /// <summary>
        /// Both properties recompute on every read, one opening the registry and the other loading
        /// an assembly; nothing is cached.
        /// </summary>
        protected Version InstalledVersion { get { return GetInstalledVersion(); } }
        protected Version Version { get { return GetVersion(); } }

        #region Version
        /// <summary>
        /// Loads the main assembly by partial name and returns its assembly version. A null result
        /// or any exception yields 0.0.0.0.
        /// </summary>
        protected Version GetVersion()
        {
            LogEntry();
            try
            {
                Assembly miniAsm = Assembly.LoadWithPartialName(MainAssemblyPartialName);
                if (miniAsm != null)
                    return miniAsm.GetName().Version;
                return EmptyVersion;
            }
            catch (Exception e)
            {
                LogException(e);
                return EmptyVersion;
            }
            finally
            {
                LogExit();
            }
        }

        /// <summary>
        /// Reads the "Version" string that SaveInformationToRegistry writes under the HKLM product
        /// key. A missing key or value, or text that Version can't parse, yields 0.0.0.0.
        /// </summary>
        protected Version GetInstalledVersion()
        {
            LogEntry();
            try
            {
                // A using block accepts a null key and then skips Dispose, so the null check
                // inside is enough.
                using (RegistryKey Key = Registry.LocalMachine.OpenSubKey(RegistryProductKey))
                if (Key != null)
                {
                    object key = Key.GetValue("Version");
                    if (key != null)
                        return new Version(key.ToString());
                }
                return EmptyVersion;
            }
            catch (Exception e)
            {
                LogException(e);
                return EmptyVersion;
            }
            finally
            {
                LogExit();
            }
        }
        #endregion

        #region Installation
        protected override bool CanInstall()
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            try
            {
                Version ver = Version;
                Version instVer = InstalledVersion;
                LogMessage("Version: {0}", ver.ToString());
                LogMessage("InstalledVersion: {0}", instVer.ToString());
                return ver >= instVer;
            }
            catch (Exception e)
            {
                LogException(e);
            }
            finally
            {
                LogExit();
            }
            return false;
        }
        #endregion

        #region UnInstallation
        /// <summary>
        /// Uninstall is allowed only when no other live installer record exists.
        /// IsAnotherInstallersRegistered catches its own errors and returns false, which here
        /// permits uninstall.
        /// </summary>
        protected override bool CanUnInstall()
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            try
            {
                return !IsAnotherInstallersRegistered();
            }
            catch (Exception e)
            {
                LogException(e);
            }
            finally
            {
                LogExit();
            }
            return false;
        }

        /// <summary>
        /// Wraps the base uninstall so its exceptions are logged rather than propagated; Rollback
        /// also comes through here.
        /// </summary>
        protected override void Uninstall(VSConfiguration cfg, IDictionary stateSaver)
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            try
            {
                LogMessage("Calling base Uninstall");
                base.Uninstall(cfg, stateSaver);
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
        #endregion

        #region Registry Access

        /// <summary>
        /// Scans installer records stored as values of the product key. It returns true at the
        /// first record, other than this installer's own, whose value names an existing file.
        /// Records that point nowhere are deleted during the scan.
        /// </summary>
        protected bool IsAnotherInstallersRegistered()
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            RegistryKey key = null;
            try
            {
                // The key is opened writable because stale records are deleted below.
                key = Registry.LocalMachine.OpenSubKey(RegistryProductKey, true);
                if (key == null)
                    return false;
                // This installer's own record is skipped so it never counts as "another"
                // installer.
                string currentFilePath = GetInstallerKeyNameByPath(InstallerAssemblyLocation);
                foreach (string valueName in key.GetValueNames())
                {
                    if (valueName.Equals(currentFilePath))
                        continue;
                    // Only value names containing the pattern, with its placeholder emptied, are
                    // treated as installer records; all other values are left untouched.
                    if (!valueName.Contains(string.Format(InstallerNamePattern, string.Empty)))
                        continue;
                    object valueObj = key.GetValue(valueName);
                    string value = valueObj as string;
                    // A string value naming an existing file marks a live installer, and the scan
                    // stops. Stale records after this point are not pruned on this call.
                    if (!string.IsNullOrEmpty(value) && File.Exists(value))
                        return true;
                    // Records with an empty value, a non-string value or a missing file are
                    // removed.
                    key.DeleteValue(valueName);
                }
                return false;
            }
            catch (Exception e)
            {
                LogException(e);
                return false;
            }
            finally
            {
                // The finally block closes the key on every path, including the early return when
                // a live installer is found.
                if (key != null)
                    key.Close();
                LogExit();
            }
        }
        #endregion
        #region Files

        /// <summary>
        /// For each listed file name, opens the file beside the executing assembly, copies it into
        /// DestinationFolderPath, then calls ExtensionMgrRegistration with that name. An exception
        /// aborts the remaining files and is only logged.
        /// </summary>
        protected void PrepareAssemblies()
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            try
            {
                if (AssemblyFileNames == null || AssemblyFileNames.Length == 0)
                    return;
                foreach (string asmFile in AssemblyFileNames)
                {
                    // The using block tolerates a null stream, so a file that wasn't found is
                    // simply skipped.
                    using (Stream asmStream = ExtractAssembly(asmFile))
                    if (asmStream != null)
                    {
                        LogMessage("Coping assembly {0}", asmFile);
                        string copyPath = CopyAssembly(asmStream, asmFile);
                        LogMessage("Copied to {0}", copyPath);
                        ExtensionMgrRegistration(asmFile);
                    }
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
        /// Per-file hook that runs only after a successful copy; it does nothing by default.
        /// </summary>
        protected virtual void ExtensionMgrRegistration(string assemblyFileName)
        {
        }

        /// <summary>
        /// Returns null when Context or its Parameters are missing, exactly as when the file is
        /// absent. Otherwise it opens the file from the folder of the executing assembly read-only,
        /// and the caller owns and disposes the stream.
        /// </summary>
        Stream ExtractAssembly(string assemblyFileName)
        {
            if (Context == null)
            {
                LogMessage("Context is null");
                return null;
            }
            if (Context.Parameters == null)
            {
                LogMessage("Context.Parameters is null");
                return null;
            }
            string assemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            LogMessage("Install dir: {0}", assemblyLocation);
            assemblyLocation = Path.Combine(assemblyLocation, assemblyFileName);
            if (File.Exists(assemblyLocation))
            {
                LogMessage("Assembly found");
                return new FileStream(assemblyLocation, FileMode.Open, FileAccess.Read);
            }
            LogMessage("Assembly not found");
            return null;
        }

        /// <summary>
        /// Creates the destination folder when needed and returns the full target path. It returns
        /// null without copying when the stream or the name is missing.
        /// </summary>
        string CopyAssembly(Stream assemblyStream, string assemblyFileName)
        {
            if (assemblyStream == null || string.IsNullOrEmpty(assemblyFileName))
                return null;
            string destinationFolderPath = DestinationFolderPath;
            if (!Directory.Exists(destinationFolderPath))
                Directory.CreateDirectory(destinationFolderPath);
            string assemblyPath = Path.Combine(destinationFolderPath, assemblyFileName);
            CopyAssemblyToPath(assemblyStream, assemblyPath);
            return assemblyPath;
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file. Data is copied in 32 KB chunks from the
        /// stream's current position until Read returns 0.
        /// </summary>
        void CopyAssemblyToPath(Stream assemblyStream, string path)
        {
            using (Stream outStream = new FileStream(path, FileMode.Create))
            {
                byte[] buffer = new byte[32768];
                int readCount;
                while ((readCount = assemblyStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    outStream.Write(buffer, 0, readCount);
                }
            }
        }
        #endregion
        #region Installation
        /// <summary>
        /// Steps run in order: copy assemblies, base install, record version. If the base install
        /// throws, the version is not recorded, because the exception is caught here.
        /// </summary>
        protected override void InstallCore(VSConfiguration cfg, IDictionary stateSaver)
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            try
            {
                if (AssemblyMustBeCopied)
                    PrepareAssemblies();
                base.InstallCore(cfg, stateSaver);
                SaveInformationToRegistry();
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
        /// Writes the version of the currently loadable main assembly, which CanInstall later
        /// compares against. The product key is opened writable, or created when absent.
        /// </summary>
        private void SaveInformationToRegistry()
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryProductKey, true);
                if (key == null)
                    key = Registry.LocalMachine.CreateSubKey(RegistryProductKey);
                if (key != null)
                {
                    key.SetValue("Version", Version.ToString());
                    // FindAndRegisterOldInstallers closes the key it receives, in its finally
                    // block.
                    if (EnableCompatibilityWithVersion_10_1_Or_10_2)
                        FindAndRegisterOldInstallers(key);
                    key.Close();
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
        #endregion

        #region UnInstallation
        /// <summary>
        /// Deletes each listed file from the destination folder and checks after every deletion
        /// whether the folder is now empty, so the folder goes as soon as its last file does.
        /// </summary>
        protected void RemoveAssemblies()
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            try
            {
                string[] assemblyFilesNames = AssemblyFileNames;
                if (assemblyFilesNames == null || assemblyFilesNames.Length == 0)
                    return;
                foreach (string assemblyFileName in assemblyFilesNames)
                {
                    DeleteAssembly(assemblyFileName);
                    DeleteDestinationFolderIfEmpty();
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
        /// The base uninstall runs first. Old installers are then registered so they count in the
        /// live-installer check, and the shared files and registry data are removed only when no
        /// live installer remains.
        /// </summary>
        protected override void UninstallCore(VSConfiguration cfg, IDictionary stateSaver)
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            try
            {
                base.UninstallCore(cfg, stateSaver);
                // CreateSubKey guarantees a writable product key even when it is missing;
                // FindAndRegisterOldInstallers then takes and closes it.
                RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryProductKey);
                if (key != null)
                    FindAndRegisterOldInstallers(key);
                if (IsAnotherInstallersRegistered())
                    // we are not alone. Don't delete assemblies
                    return;
                // Cleanup runs in this order: copied files, then the whole product key, then GAC
                // and shared-folder leftovers, then the extension hook.
                RemoveAssemblies();
                DeleteInformationFromRegistry();
                DeleteRecordsCreatedByOldInstallers();
                RemoveExtensionManagerRegistration();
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
        /// Reached only when no other installer remains; it does nothing by default.
        /// </summary>
        protected virtual void RemoveExtensionManagerRegistration()
        {
        }

        protected override void Rollback(VSConfiguration cfg, IDictionary stateSaver)
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            try
            {
                // Rolling back runs the full uninstall path.
                Uninstall(cfg, stateSaver);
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
        /// Missing files are skipped, so a repeated uninstall doesn't throw here.
        /// </summary>
        void DeleteAssembly(string assemblyFileName)
        {
            string assemblyPath = Path.Combine(DestinationFolderPath, assemblyFileName);
            if (File.Exists(assemblyPath))
                File.Delete(assemblyPath);
        }

        /// <summary>
        /// Only files are counted, and the delete is recursive, so any subfolders are removed along
        /// with the folder.
        /// </summary>
        void DeleteDestinationFolderIfEmpty()
        {
            if (Directory.Exists(DestinationFolderPath) && Directory.GetFiles(DestinationFolderPath).Length == 0)
                Directory.Delete(DestinationFolderPath, true);
        }

        /// <summary>
        /// Opens the key read-only just to test that it exists and closes it again.
        /// DeleteSubKeyTree then removes the key with all its values and subkeys, including Version
        /// and the installer records.
        /// </summary>
        void DeleteInformationFromRegistry()
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryProductKey);
                if (key != null)
                {
                    key.Close();
                    Registry.LocalMachine.DeleteSubKeyTree(RegistryProductKey);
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
        #endregion


        string RegistryRefCountName { get { return "RefCount"; } }

        /// <summary>
        /// Defaults to false; when true, installing also registers old installers, which uninstall
        /// does regardless.
        /// </summary>
        protected virtual bool EnableCompatibilityWithVersion_10_1_Or_10_2
        {
            get { return false; }
        }

        /// <summary>
        /// Collects IDETools\System folders for 10.1/10.2 setups. For example, a SetupFilePath of
        /// dir\setup.exe gives dir\IDETools\System. It returns null, never an empty list, when
        /// nothing is found or an error occurs.
        /// </summary>
        List<string> GetIDESetupFolders()
        {
            List<string> result = null;
            RegistryKey key = null;
            LogMessage(this.GetType().Name);
            try
            {
                key = Registry.LocalMachine.OpenSubKey(RegistryDevExpressKey + "IDETools\\");
                if (key == null)
                    return null;
                string[] vsKeys = key.GetSubKeyNames();
                if (vsKeys == null || vsKeys.Length == 0)
                    return null;
                for (int i = 0; i < vsKeys.Length; i++)
                {
                    string vsKey = string.Format(@"{0}{1}\", RegistryDevExpressKey + "IDETools\\", vsKeys[i]);
                    // The test runs on the full path string, so any subkey whose name contains
                    // "10.1" or "10.2" qualifies.
                    if (vsKey.Contains("10.1") || vsKey.Contains("10.2"))
                    {
                        RegistryKey menuKey = Registry.LocalMachine.OpenSubKey(vsKey);
                        if (menuKey == null)
                            continue;
                        // A subkey without a SetupFilePath string contributes no folder.
                        string setupFilePath = menuKey.GetValue("SetupFilePath") as string;
                        menuKey.Close();
                        if (string.IsNullOrEmpty(setupFilePath))
                            continue;
                        if (result == null)
                            result = new List<string>();
                        result.Add(Path.Combine(Path.GetDirectoryName(setupFilePath), "IDETools\\System"));
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                LogException(e);
                return null;
            }
            finally
            {
                if (key != null)
                    key.Close();
                LogExit();
            }
        }

        /// <summary>
        /// Searches every subdirectory. A folder that doesn't exist throws
        /// DirectoryNotFoundException, which the caller catches, and the remaining folders are then
        /// abandoned.
        /// </summary>
        string[] FindInstallers(string sourceFolder, string instalerName)
        {
            return Directory.GetFiles(sourceFolder, instalerName, SearchOption.AllDirectories);
        }

        /// <summary>
        /// Writes RefCount as the string value 99999. It then searches each 10.1/10.2
        /// IDETools\System folder for DevExpress.Assistant.Installer.dll and registers every copy
        /// not yet registered. The key passed in is closed in finally, so the caller must not use
        /// it afterwards.
        /// </summary>
        void FindAndRegisterOldInstallers(RegistryKey key)
        {
            LogMessage(this.GetType().Name);
            try
            {
                key.SetValue(RegistryRefCountName, 99999, RegistryValueKind.String);
                const string menuInstallerName = "DevExpress.Assistant.Installer.dll";
                List<string> ideToolsSetupFolders = GetIDESetupFolders();
                if (ideToolsSetupFolders != null && ideToolsSetupFolders.Count != 0)
                {
                    for (int i = 0; i < ideToolsSetupFolders.Count; i++)
                    {
                        string[] installers = FindInstallers(ideToolsSetupFolders[i], menuInstallerName);
                        foreach (string installerPath in installers)
                        {
                            if (!File.Exists(installerPath))
                                continue;
                            if (IsInstallerAlreadyRegistered(installerPath))
                                continue;
                            RegisterInstaller(installerPath);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            finally
            {
                key.Close();
                LogExit();
            }
        }

        /// <summary>
        /// The GAC removal and the shared-folder deletion each catch their own errors, so a failure
        /// in one doesn't stop the other.
        /// </summary>
        void DeleteRecordsCreatedByOldInstallers()
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            try
            {
                DeleteAssemblyFromGac();
                DeleteSharedComponent();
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

        void DeleteAssemblyFromGac()
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            try
            {
                // The main assembly partial name identifies what is removed from the cache.
                CommonFiles.FusionInstall.RemoveAssemblyFromCache(MainAssemblyPartialName);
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
        /// Recursively deletes DevExpress\DXAssistant under Common Files when it exists.
        /// </summary>
        void DeleteSharedComponent()
        {
            LogEntry();
            LogMessage(this.GetType().Name);
            try
            {
                string dxSharedPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                string probingAssemblyPath = Path.Combine(dxSharedPath, @"DevExpress\DXAssistant");
                if (Directory.Exists(probingAssemblyPath))
                {
                    Directory.Delete(probingAssemblyPath, true);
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
    }
}
