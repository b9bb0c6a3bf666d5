/*
 * Locates product installs and settings through the Windows registry. ZenmeRixPaths turns a
 * version string such as "9.2" into a per-version key under PathConstants.STR_RegistryRootBase via
 * RegistryHelper.GetRegistryRoot, then reads values from HKEY_CURRENT_USER before
 * HKEY_LOCAL_MACHINE. Each of those reads is gated by a code-access RegistryPermission demand on
 * the full hive-qualified key name. RegistryHelper holds the shared read, write and permission
 * steps and reports outcomes through ReadKeyResult and PermissionResult rather than exceptions.
 * Listing the installed versions is the one lookup here that tries LocalMachine first. Cache and
 * log storage paths are written to CurrentUser under the value name InstallFolder and read back
 * without a directory check.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Security;
using System.IO;

namespace DevExpress.ZenmeRix.VersionTool
{
    public class ZenmeRixPaths
    {
        /// <summary>
        /// Created by the first GetInstance call and returned by every later one; the class keeps
        /// no other state.
        /// </summary>
        private static ZenmeRixPaths _instance;

        public static ZenmeRixPaths GetInstance()
        {
            if (_instance == null)
                _instance = new ZenmeRixPaths();
            return _instance;
        }

        /// <summary>
        /// Returns the named value from registryRoot in CurrentUser, else LocalMachine, else
        /// default(T). The &amp;&amp; chain short-circuits: a CurrentUser read that returns OK ends
        /// it with that value, and LocalMachine is consulted only after CurrentUser passed its
        /// permission check and its read failed. A failed read already leaves value at default(T),
        /// because ReadKeyValue resets it first, so the assignment inside the if restates that.
        /// </summary>
        private T ReadZenmeRixProperty<T>(string registryRoot, string propertyName)
        {
            T value = default(T);
            
            if (RegistryHelper.CheckRegistryPermission(RegistryHelper.GetCurrentUserSubKeyName(registryRoot)) == PermissionResult.Valid &&
                ReadSubKeyValue(Registry.CurrentUser, registryRoot, propertyName, out value) != ReadKeyResult.OK &&
                RegistryHelper.CheckRegistryPermission(RegistryHelper.GetLocalMachineSubKeyName(registryRoot)) == PermissionResult.Valid &&
                ReadSubKeyValue(Registry.LocalMachine, registryRoot, propertyName, out value) != ReadKeyResult.OK)
            {
                value = default(T);
            }

            return value;
        }

        /// <summary>
        /// Opens registryRoot under hive read-only and disposes it after reading; a missing subkey
        /// arrives as a null key, which ReadKeyValue reports as NullKey instead of throwing.
        /// </summary>
        private static ReadKeyResult ReadSubKeyValue<T>(RegistryKey hive, string registryRoot, string propertyName, out T value)
        {
            using (RegistryKey key = hive.OpenSubKey(registryRoot))
                return RegistryHelper.ReadKeyValue(key, propertyName, out value);
        }

        /// <summary>
        /// versionString must parse as System.Version with at least a major and a minor part, e.g.
        /// "9.2" or "9.2.5"; only Major and Minor choose the key, and a malformed string throws
        /// from the Version constructor.
        /// </summary>
        public string GetZenmeRixInstallPath(string versionString)
        {
            Version v = new Version(versionString);
            return GetZenmeRixInstallPath(v.Major, v.Minor);
        }

        /// <summary>
        /// Builds the per-version key, e.g. (9, 2) gives Software\Developer Express\CodeRush for
        /// VS\9.2, and reads its InstallFolder value with the directory-existence check turned on.
        /// </summary>
        public string GetZenmeRixInstallPath(int majorVersion, int minorVersion)
        {
            string registryRoot = RegistryHelper.GetRegistryRoot(majorVersion, minorVersion);
            return RegistryHelper.ReadInstallPathFromRegistry(registryRoot);
        }

        /// <summary>
        /// Takes the LocalMachine subkey names when that key is readable and has any, and falls
        /// back to CurrentUser otherwise; the two lists are never merged. Names are returned as
        /// stored, with no check that they parse as versions, and the result is an empty array
        /// rather than null when neither hive yields names.
        /// </summary>
        public string[] GetInstalledZenmeRixVersions()
        {
            if (RegistryHelper.CheckRegistryPermission(RegistryHelper.GetLocalMachineSubKeyName(PathConstants.STR_RegistryRootBase)) == PermissionResult.Valid)
            {
                using (RegistryKey localRootKey = Registry.LocalMachine.OpenSubKey(PathConstants.STR_RegistryRootBase))
                if (localRootKey != null)
                {
                    string [] listOfVersions = localRootKey.GetSubKeyNames();
                    if (listOfVersions!= null && listOfVersions.Length > 0)
                        return listOfVersions;
                }
            }

            if (RegistryHelper.CheckRegistryPermission(RegistryHelper.GetCurrentUserSubKeyName(PathConstants.STR_RegistryRootBase)) == PermissionResult.Valid)
            {
                using (RegistryKey currentUserRootKey = Registry.CurrentUser.OpenSubKey(PathConstants.STR_RegistryRootBase))
                if (currentUserRootKey != null)
                {
                    string[] listOfVersions = currentUserRootKey.GetSubKeyNames();
                    if (listOfVersions != null && listOfVersions.Length > 0)
                        return listOfVersions;
                }
            }

            return new string[0];
        }

        /// <summary>
        /// Reads the per-version IsActive value as a string and parses it with Boolean.TryParse, so
        /// "True" or "false" in any letter case is honoured. A missing value, a non-string value
        /// such as a DWORD, or unparsable text all give false. The version string follows the same
        /// parsing rule as GetZenmeRixInstallPath.
        /// </summary>
        public bool IsVersionActive(string version)
        {
            Version v = new Version(version);
            string registryRoot = RegistryHelper.GetRegistryRoot(v.Major, v.Minor);

            bool result;
            Boolean.TryParse(ReadZenmeRixProperty<string>(registryRoot, "IsActive"), out result);
            return result;
        }

        /// <summary>
        /// Registry key paths, value names and folder names shared by the lookups; the format
        /// strings take either the major and minor version or a registry root as arguments.
        /// </summary>
        public static class PathConstants
        {
            public const string STR_RegistryRootBase = @"Software\Developer Express\CodeRush for VS";
            /// <summary>
            /// Appended to STR_RegistryRootBase and formatted with major and minor by
            /// GetRegistryRoot; its leading backslash supplies the key separator.
            /// </summary>
            public const string STR_VersionSpecifier = @"\{0}.{1}";

            public const string STR_UserPathBase = @"CodeRush for VS .NET\{0}.{1}";
            public const string STR_Settings = "Settings.xml";


            public const string STR_Log = "Log";
            public const string STR_LogRegistryKey = @"\Log";

            /// <summary>
            /// Prefix a relative key with its hive name to give the full name RegistryPermission
            /// works with, e.g. HKEY_CURRENT_USER\Software\Developer Express\CodeRush for VS.
            /// </summary>
            public const string STR_CurrentUser = @"HKEY_CURRENT_USER\{0}";
            public const string STR_LocalMachine = @"HKEY_LOCAL_MACHINE\{0}";

            /// <summary>
            /// Both hive-qualified forms of one root, joined by a semicolon, the separator
            /// RegistryPermission accepts for a list of keys.
            /// </summary>
            public const string STR_RegPathsBase = @"HKEY_CURRENT_USER\{0};HKEY_LOCAL_MACHINE\{0}";

            public const string STR_CacheStorageRoot = "SolutionCache";
            public const string STR_CacheStorageRegistryKey = @"\SolutionCache";

            public const string STR_Modules = "Modules";
            public const string STR_System = "System";
            public const string STR_PlugIns = "PlugIns";

            public const string STR_InstalledProducts = "InstalledProducts";

            public const string STR_UserStorageFolder = "UserStorageFolder";
            public const string STR_Community = @"\Community";
            /// <summary>
            /// Value name that holds a path: the install folder under version keys, and also the
            /// cache and log folders written by WriteCacheStoragePathToRegistry and
            /// WriteLogStoragePathToRegistry.
            /// </summary>
            public const string STR_InstallFolder = "InstallFolder";

            public const string STR_DefaultCommunityPath = @"DevExpress\IDE Tools\Community";
                        
            public const string STR_CurrentSchemeName = @"CurrentScheme";
            public const string STR_SchemePrefix = @"_Scheme_";

            public const string STR_DevExpress = "DevExpress";
            public const string STR_ZenmeRix = "ZenmeRix";
            public const string STR_CodeRush = "CodeRush";
            public const string STR_Refactor = "Refactor";
            public const string STR_CodeRushXpress = "CodeRushXpress";
            public const string STR_RefactorAsp = "RefactorAsp";
            public const string STR_RefactorCpp = "RefactorCpp";

            static private List<string> _ProductsNames = null;

            /// <summary>
            /// Built on first access, after which the same List instance is returned, so a change
            /// made by one caller is seen by later callers. It holds the six names from
            /// STR_ZenmeRix to STR_RefactorCpp; STR_DevExpress is not among them.
            /// </summary>
            static public List<string> ProductsNames
            {
                get
                {
                    if (_ProductsNames == null)
                    {
                        _ProductsNames = new List<string>();
                        _ProductsNames.Add(STR_ZenmeRix);
                        _ProductsNames.Add(STR_CodeRush);
                        _ProductsNames.Add(STR_Refactor);
                        _ProductsNames.Add(STR_CodeRushXpress);
                        _ProductsNames.Add(STR_RefactorAsp);
                        _ProductsNames.Add(STR_RefactorCpp);
                    }
                    return _ProductsNames;
                }
            }


            #region Settings

            public const int SettingsMajorVersion = 1;
            public const int SettingsMinorVersion = 1;

            #endregion


            #region Update Algorithm Constants

            public const int INT_OldMajorVersion = 1;
            public const int INT_MinorVersion = 1;

            public const string STR_VS2010RootBase = @"Software\Microsoft\VisualStudio\{0}_Config";
            /// <summary>
            /// Each of these equals STR_RegistryRootBase plus the matching suffix constant:
            /// STR_Community, STR_CacheStorageRegistryKey or STR_LogRegistryKey.
            /// </summary>
            public const string STR_CommunityRegistryRoot = @"Software\Developer Express\CodeRush for VS\Community";
            public const string STR_CacheStorageRegistryRoot = @"Software\Developer Express\CodeRush for VS\SolutionCache";
            public const string STR_LogStorageRegistryRoot = @"Software\Developer Express\CodeRush for VS\Log";

            public const string STR_LoadManually = "LoadManually";
            public const string STR_UseAsyncLoading = "UseAsyncLoading";

            #endregion



        }

        /// <summary>
        /// Stateless registry and file-system helpers that report the failures they handle as enum
        /// results, false or null.
        /// </summary>
        public static class RegistryHelper
        {
            public static PermissionResult CheckRegistryPermission(string keyName)
            {
                return CheckRegistryPermission(RegistryPermissionAccess.Read, keyName);
            }

            /// <summary>
            /// keyName must be a full hive-qualified name like those built by
            /// GetCurrentUserSubKeyName. Only a SecurityException from Demand is mapped to Invalid;
            /// any other exception reaches the caller.
            /// </summary>
            public static PermissionResult CheckRegistryPermission(RegistryPermissionAccess permission,  string keyName)
            {
                try
                {
                    RegistryPermission readPermission = new RegistryPermission(permission, keyName);
                    readPermission.Demand();
                }
                catch (SecurityException)
                {
                    return PermissionResult.Invalid;
                }

                return PermissionResult.Valid;
            }

            public static ReadKeyResult ReadKeyValue(RegistryKey key, string name, out string value)
            {
                return ReadKeyValue<string>(key, name, out value);
            }

            /// <summary>
            /// value starts as default(T) and is set only on success. NullKey covers a null key, a
            /// missing value, and a stored value that is not a T, e.g. a DWORD stored as int and
            /// read with T = string; no conversion is attempted.
            /// </summary>
            public static ReadKeyResult ReadKeyValue<T>(RegistryKey key, string name, out T value)
            {
                value = default(T);
                
                if (key == null)
                {
                    return ReadKeyResult.NullKey;
                }

                object val = key.GetValue(name);

                if (val == null)
                {
                    return ReadKeyResult.NullKey;
                }

                if (val is T) value = (T)val;
                else return ReadKeyResult.NullKey;

                return ReadKeyResult.OK;
            }

            /// <summary>
            /// Any exception from SetValue, such as one raised for a key opened read-only, is
            /// caught and reported as false.
            /// </summary>
            public static bool WriteKeyValue(RegistryKey key, string name, string value)
            {
                if (key == null)
                {
                    return false;
                }
                try
                {
                    key.SetValue(name, value);
                    return true;
                }
                catch (Exception)
                {
                }
                return false;
            }

            /// <summary>
            /// Demands read access on path, then checks that the directory exists. A
            /// SecurityException gives InvalidPathReadPermissions; any other exception and a
            /// missing directory both give PathDoesNotExist.
            /// </summary>
            public static ReadKeyResult CheckDirectoryPath(string path)
            {

                try
                {
                    FileIOPermission ioPermission = new FileIOPermission(FileIOPermissionAccess.Read, path);
                    ioPermission.Demand();

                    if (!Directory.Exists(path))
                    {
                        return ReadKeyResult.PathDoesNotExist;
                    }

                }
                catch (Exception ex)
                {
                    if (ex is SecurityException)
                    {
                        return ReadKeyResult.InvalidPathReadPermissions;
                    }

                    return ReadKeyResult.PathDoesNotExist;
                }

                return ReadKeyResult.OK;
            }


            /// <summary>
            /// keys is an empty array rather than null when key is null.
            /// </summary>
            public static ReadKeyResult ReadSubKeys(RegistryKey key, out string[] keys)
            {
                keys = new string[0];
                
                if (key == null)
                {
                    return ReadKeyResult.NullKey;
                }

                keys = key.GetSubKeyNames();

                return ReadKeyResult.OK;
            }

            public static string GetRegistryRoot(int majorVersion, int minorVersion)
            {
                return string.Format(PathConstants.STR_RegistryRootBase + PathConstants.STR_VersionSpecifier, majorVersion, minorVersion); 
            }

            public static bool WriteInstallPathToKey(RegistryKey key, string keyValue)
            {
                return WriteKeyValue(key, PathConstants.STR_InstallFolder, keyValue);
            }

            /// <summary>
            /// Gives the hive-qualified name needed by CheckRegistryPermission; the reads
            /// themselves still open the relative root under Registry.CurrentUser.
            /// </summary>
            public static string GetCurrentUserSubKeyName(string registryRoot)
            {
                return string.Format(PathConstants.STR_CurrentUser, registryRoot);
            }

            /// <summary>
            /// The same CurrentUser-then-LocalMachine order as ReadZenmeRixProperty. When both hives
            /// were readable and neither gave a usable path, the result is string.Empty.
            /// </summary>
            public static string ReadInstallPathFromRegistry(string registryRoot, bool checkDirectoryPath)
            {
                string installPath = string.Empty;
                // With checkDirectoryPath set, a hive whose InstallFolder names a missing
                // directory counts as a failed read, so the lookup moves on to LocalMachine. A
                // failed LocalMachine read can leave installPath null, and the body below turns
                // that into string.Empty.
                if (CheckRegistryPermission(GetCurrentUserSubKeyName(registryRoot)) == PermissionResult.Valid &&
                    ReadInstallPathFromSubKey(Registry.CurrentUser, registryRoot, checkDirectoryPath, out installPath) != ReadKeyResult.OK &&
                    CheckRegistryPermission(GetLocalMachineSubKeyName(registryRoot)) == PermissionResult.Valid &&
                    ReadInstallPathFromSubKey(Registry.LocalMachine, registryRoot, checkDirectoryPath, out installPath) != ReadKeyResult.OK)
                {
                    // If path was not consistence.  Remove read value
                    installPath = string.Empty;
                }
                return installPath;
            }

            /// <summary>
            /// Defaults to checking that the stored folder exists.
            /// </summary>
            public static string ReadInstallPathFromRegistry(string registryRoot)
            {
                return ReadInstallPathFromRegistry(registryRoot, true);
            }

            /// <summary>
            /// Opens and disposes the per-hive key; a missing key reaches ReadKeyValue as null and
            /// yields NullKey.
            /// </summary>
            private static ReadKeyResult ReadInstallPathFromSubKey(RegistryKey hive, string registryRoot, bool checkDirectoryPath, out string installPath)
            {
                using (RegistryKey key = hive.OpenSubKey(registryRoot))
                    return ReadInstallPathFromKey(key, checkDirectoryPath, out installPath);
            }

            /// <summary>
            /// Reads InstallFolder and, when checkDirectoryPath is set, replaces an OK result with
            /// the directory check's result. keyValue keeps the read path even when that check
            /// fails, so callers have to look at the returned ReadKeyResult and not only at
            /// keyValue.
            /// </summary>
            public static ReadKeyResult ReadInstallPathFromKey(RegistryKey key, bool checkDirectoryPath, out string keyValue)
            {
                ReadKeyResult result = ReadKeyValue(key, PathConstants.STR_InstallFolder, out keyValue);

                if (result != ReadKeyResult.OK)
                {
                    return result;
                }
                if (checkDirectoryPath)
                {
                    return CheckDirectoryPath(keyValue);
                }

                return result;
            }

            public static ReadKeyResult ReadInstallPathFromKey(RegistryKey key, out string keyValue)
            {
                return ReadInstallPathFromKey(key, true, out keyValue);
            }

            public static string GetLocalMachineSubKeyName(string registryRoot)
            {
                return string.Format(PathConstants.STR_LocalMachine, registryRoot);
            }

            /// <summary>
            /// Both this read and ReadLogStoragePathFromRegistry pass checkDirectoryPath = false,
            /// so a stored folder is returned even if it is absent on disk.
            /// </summary>
            public static string ReadCacheStoragePathFromRegistry()
            {
                return ReadInstallPathFromRegistry(PathConstants.STR_CacheStorageRegistryRoot, false);
            }

            public static string ReadLogStoragePathFromRegistry()
            {
                return ReadInstallPathFromRegistry(PathConstants.STR_LogStorageRegistryRoot, false);
            }

            /// <summary>
            /// Writes to CurrentUser only, opening the log key writable or creating it with any
            /// missing parent keys. The path goes to the InstallFolder value, which
            /// ReadLogStoragePathFromRegistry reads back. Returns false when the permission demand
            /// fails or SetValue throws.
            /// </summary>
            public static bool WriteLogStoragePathToRegistry(string path)
            {
                if (CheckRegistryPermission(RegistryPermissionAccess.Write, PathConstants.STR_LogStorageRegistryRoot) == PermissionResult.Valid)
                {
                    RegistryKey key = Registry.CurrentUser.OpenSubKey(PathConstants.STR_LogStorageRegistryRoot, true);
                    
                    if (key == null)
                    {
                        key = Registry.CurrentUser.CreateSubKey(PathConstants.STR_LogStorageRegistryRoot);
                    }

                    return WriteInstallPathToKey(key, path);
                }

                return false;
            }


            /// <summary>
            /// Same steps as WriteLogStoragePathToRegistry, applied to the solution cache key.
            /// </summary>
            public static bool WriteCacheStoragePathToRegistry(string path)
            {
                if (CheckRegistryPermission(RegistryPermissionAccess.Write, PathConstants.STR_CacheStorageRegistryRoot) == PermissionResult.Valid)
                {
                    RegistryKey key = Registry.CurrentUser.OpenSubKey(PathConstants.STR_CacheStorageRegistryRoot, true);
                    
                    if (key == null)
                    {
                        key = Registry.CurrentUser.CreateSubKey(PathConstants.STR_CacheStorageRegistryRoot);
                    }

                    return WriteInstallPathToKey(key, path);
                }

                return false;
            }

            /// <summary>
            /// Returns null for a null parent, a null or empty path, a denied permission, any
            /// failure while opening, or a subkey that does not exist. Path.Combine joins the
            /// parent's full name and path with a backslash, e.g. HKEY_CURRENT_USER and Software\X
            /// give HKEY_CURRENT_USER\Software\X, the hive-qualified form the demand needs.
            /// </summary>
            public static RegistryKey OpenKey(RegistryKey parentKey, string path)
            {
                if (parentKey == null)
                {
                    return null;
                }

                if (path == null || path.Length == 0)
                {
                    return null;
                }

                try
                {
                    RegistryPermission read = new RegistryPermission(RegistryPermissionAccess.Read, Path.Combine(parentKey.Name, path));
                    read.Demand();

                    return parentKey.OpenSubKey(path);
                }
                catch
                {
                    return null;
                }
            }

        }

        public enum PermissionResult
        {
            Valid = 0,
            Invalid
        };

        /// <summary>
        /// Callers compare against OK, which is zero; every failure has a nonzero value.
        /// </summary>
        public enum ReadKeyResult
        {
            OK = 0,
            NullKey,
            NullInstallPath,
            InvalidPathReadPermissions,
            PathDoesNotExist
        };
    }
}
