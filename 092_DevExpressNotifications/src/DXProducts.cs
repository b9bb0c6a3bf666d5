/*
 * Reads installation data from the local-machine registry under two product-group keys. Under each
 * group, a version subkey such as "v13.1" holds a Build value, a RootDirectory value and one
 * subkey per installed platform. The methods merge both groups, drop duplicates through
 * dictionaries used as sets, and sort versions with CompareVersionStrings. The latest version then
 * selects the root directory, the data assembly file, and whether notifications may be shown. All
 * registry reads go through IRegistryService, so a substitute implementation can supply the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

namespace DevExpress.Notifications {
    public class DXProducts {
        /// <summary>
        /// Full paths of the two group keys, the same paths GetProductGroupKey builds from the
        /// group names.
        /// </summary>
        public const string ComponentsKey = @"SOFTWARE\DevExpress\Components";
        public const string DevExtremeKey = @"SOFTWARE\DevExpress\DevExtreme";
        const string StrCompanyKey = @"SOFTWARE\DevExpress";
        const string StrComponents = @"Components";
        const string StrDevExtreme = @"DevExtreme";
        const string StrBuildKey = @"Build";
        const string StrRootDirectoryKey = @"RootDirectory";
        const string StrBin = @"Bin";
        const string StrFramework = @"Framework";
        /// <summary>
        /// Search pattern used in the Bin\Framework folder; the wildcard matches any version part
        /// of the file name.
        /// </summary>
        const string StrDevExpressData = @"DevExpress.Data.*.dll";
        /// <summary>
        /// Lowest version for which CanShowNotificationsForInstalledVersion gives true.
        /// </summary>
        const string StrVersion131 = "13.1.0";
        IRegistryService registry;

        public DXProducts(IRegistryService registry) {
            this.registry = registry;
        }
        string[] GetProductGroups() {
            // Order matters: the first group is tried before the second wherever the first hit
            // wins, as in GetLatestVersionRootDirectory.
            return new string[] { StrComponents, StrDevExtreme };
        }
        string[] GetProductsKeys() {
            List<string> list = new List<string>();
            string[] productGroups = GetProductGroups();
            foreach(string group in productGroups) {
                list.Add(GetProductGroupKey(group));
            }
            return list.ToArray();
        }
        string[] ReadIntalledVersions() {
            // Used as a set, so a version present under both groups appears only once.
            Dictionary<string, string> map = new Dictionary<string, string>();
            string[] productKeys = GetProductsKeys();
            foreach(string key in productKeys) {
                // A missing group key gives null, which AddStrings ignores.
                string[] versions = registry.GetLocalMachineSubKeyNames(key);
                AddStrings(map, versions);
            }
            string[] keys = new string[map.Keys.Count];
            map.Keys.CopyTo(keys, 0);
            if(keys == null || keys.Length == 0)
                return null;
            // Numeric version sort: "v9.1" sorts before "v13.1".
            Array.Sort<string>(keys, CompareVersionStrings);
            return keys;
        }
        string GetProductGroupKey(string productGroup) {
            return StrCompanyKey + @"\" + productGroup;
        }
        string GetVersionKey(string productGroup, string versionSuffix) {
            string productGroupKey = GetProductGroupKey(productGroup);
            return productGroupKey + @"\" + versionSuffix;
        }
        void AddStrings(Dictionary<string, string> set, string[] strings) {
            // Key and value are the same string; the default comparer is case-sensitive, so
            // "v13.1" and "V13.1" are both kept.
            if(strings == null || strings.Length == 0)
                return;
            foreach(string item in strings) {
                if(!set.ContainsKey(item))
                    set.Add(item, item);
            }
        }
        string GetVersionString(string versionSuffix, int build) {
            // Example: suffix "v13.1" with build 5 gives "v13.1.5" and then "13.1.5"; TrimStart
            // drops every leading 'v'.
            string version = string.Format("{0}.{1}", versionSuffix, build);
            if(version.StartsWith("v"))
                version = version.TrimStart(new char[] { 'v' });
            return version;
        }
        string[] GetVersionStrings(string versionSuffix, int[] builds) {
            // Null or empty input gives null, but builds that are all negative give an empty
            // array.
            if(builds == null || builds.Length == 0)
                return null;
            List<string> list = new List<string>();
            foreach(int build in builds) {
                // Negative builds are the "not found" marker returned by GetInstalledBuild.
                if(build >= 0) {
                    string version = GetVersionString(versionSuffix, build);
                    list.Add(version);
                }
            }
            return list.ToArray();
        }
        int GetInstalledBuild(string productGroup, string versionSuffix) {
            if(string.IsNullOrEmpty(productGroup) || string.IsNullOrEmpty(versionSuffix))
                return -1;
            int result;
            string versionKey = GetVersionKey(productGroup, versionSuffix);
            if(registry.TryGetLocalMachineIntValue(versionKey, StrBuildKey, out result))
                return result;
            return -1;
        }
        int[] GetInstalledBuilds(string versionSuffix) {
            List<int> list = new List<int>();
            string[] productGroups = GetProductGroups();
            foreach(string productGroup in productGroups) {
                // One build per group, so both groups at build 5 give [5, 5]; the duplicate is
                // dropped later by AddStrings.
                int build = GetInstalledBuild(productGroup, versionSuffix);
                if(build >= 0)
                  list.Add(build);
            }
            return list.ToArray();
        }
        string[] GetInstalledPlatforms(string versionSuffix) {
            if(string.IsNullOrEmpty(versionSuffix))
                return null;
            List<string> list = new List<string>();
            string[] productGroups = GetProductGroups();
            foreach(string productGroup in productGroups) {
                string versionKey = GetVersionKey(productGroup, versionSuffix);
                // A platform listed in both groups appears twice; callers remove duplicates.
                string[] platforms = registry.GetLocalMachineSubKeyNames(versionKey);
                if(platforms != null)
                    list.AddRange(platforms);
            }
            return list.ToArray();
        }
        string GetRootDirectory(string productGroup, string versionSuffix) {
            if(string.IsNullOrEmpty(versionSuffix))
                return null;
            string result;
            string versionKey = GetVersionKey(productGroup, versionSuffix);
            // A key that exists without a RootDirectory value can give true with null, which
            // callers treat the same as not found.
            if(registry.TryGetLocalMachineStringValue(versionKey, StrRootDirectoryKey, out result))
                return result;
            return null;
        }
        DXInstalledProductInfo[] GetDXInstalledProducts(Dictionary<string, Dictionary<string, string>> map) {
            List<DXInstalledProductInfo> products = new List<DXInstalledProductInfo>();
            foreach(string version in map.Keys) {
                Dictionary<string, string> set = map[version];
                DXInstalledProductInfo productInfo = new DXInstalledProductInfo();
                productInfo.Version = version;
                string[] productNames = new string[set.Keys.Count];
                set.Keys.CopyTo(productNames, 0);
                productInfo.Products = productNames;
                products.Add(productInfo);
            }
            // Ordered as text ignoring case under the invariant culture, not through
            // CompareVersionStrings.
            Comparison<DXInstalledProductInfo> comparison = (x, y) => { return StringComparer.InvariantCultureIgnoreCase.Compare(x.Version, y.Version); };
            products.Sort(comparison);
            return products.ToArray();
        }
        Version CorrectRevisionNumber(Version version) {
            // new Version("13.1.5") leaves Revision at -1; setting it to 0 gives 13.1.5.0.
            if(version.Revision < 0)
                return new Version(version.Major, version.Minor, version.Build, 0);
            return version;
        }
        static int CompareVersionStrings(string x, string y) {
            // Strips leading 'v' and compares part by part: numbers numerically, a numeric part
            // before a non-numeric one, and otherwise ordinal text. Example: "v9.1" against
            // "v13.1" compares 9 with 13 and gives -1. When all shared parts match, fewer parts
            // sort first, so "13.1" comes before "13.1.5".
            string[] xs = x.TrimStart('v').Split('.');
            string[] ys = y.TrimStart('v').Split('.');
            for(int i = 0; i < xs.Length && i < ys.Length; i++) {
                int a, b;
                bool pa = int.TryParse(xs[i], out a);
                bool pb = int.TryParse(ys[i], out b);
                int result;
                if(pa && pb)
                    result = a.CompareTo(b);
                else if(pa != pb)
                    result = pa ? -1 : 1;
                else
                    result = string.CompareOrdinal(xs[i], ys[i]);
                if(result != 0)
                    return result;
            }
            return xs.Length.CompareTo(ys.Length);
        }
        public string[] GetInstalledVersions() {
            return ReadIntalledVersions();
        }
        /// <summary>
        /// Gives every version with its build, such as "13.1.5", sorted as versions, or null when
        /// nothing is installed.
        /// </summary>
        public string[] GetInstalledFullVersions() {
            string[] versions = GetInstalledVersions();
            if(versions == null || versions.Length == 0)
                return null;
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach(string version in versions) {
                // Each suffix is paired with each group's build, so "v13.1" with builds 5 and 6
                // yields "13.1.5" and "13.1.6".
                int[] builds = GetInstalledBuilds(version);
                string[] versionStrings = GetVersionStrings(version, builds);
                if(versionStrings != null && versionStrings.Length > 0)
                    AddStrings(map, versionStrings);
            }
            string[] keys = new string[map.Keys.Count];
            map.Keys.CopyTo(keys, 0);
            // A numeric version sort, so the last item is the greatest version.
            Array.Sort<string>(keys, CompareVersionStrings);
            return keys;
        }
        public string[] GetInstalledProducts() {
            string[] versions = GetInstalledVersions();
            if(versions == null || versions.Length == 0)
                return null;
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach(string version in versions) {
                string[] products = GetInstalledPlatforms(version);
                if(products != null && products.Length > 0)
                    AddStrings(map, products);
            }
            // An unsorted union of platform names across all versions and groups; when versions
            // exist but list no platforms, the result is an empty array rather than null.
            string[] keys = new string[map.Keys.Count];
            map.Keys.CopyTo(keys, 0);
            return keys;
        }
        public DXInstalledProductInfo[] GetInstalledProductsByVersion() {
            string[] versions = GetInstalledVersions();
            // Never returns null; with no versions the result is an empty array.
            if(versions == null)
                versions = new string[0];
            string[] productGroups = GetProductGroups();
            Dictionary<string, Dictionary<string, string>> result = new Dictionary<string, Dictionary<string, string>>();
            foreach(string version in versions) {
                foreach(string productGroup in productGroups) {
                    string productKey = GetVersionKey(productGroup, version);
                    int build = GetInstalledBuild(productGroup, version);
                    // A group without a Build value is skipped even if it lists platforms.
                    if(build >= 0) {
                        string versionString = GetVersionString(version, build);
                        string[] products = registry.GetLocalMachineSubKeyNames(productKey);
                        if(products != null) {
                            // Entries are keyed by full version, so groups at the same version and
                            // build merge into one entry while different builds of one suffix stay
                            // separate; an empty platform list still creates an entry.
                            if(!result.ContainsKey(versionString))
                                result[versionString] = new Dictionary<string, string>();
                            AddStrings(result[versionString], products);
                        }
                    }
                }
            }
            return GetDXInstalledProducts(result);
        }
        /// <summary>
        /// The last one in version order.
        /// </summary>
        public string GetLatestInstalledVersionSuffix() {
            // Works on suffixes rather than full versions, using the same numeric ordering.
            string[] versions = GetInstalledVersions();
            if(versions == null || versions.Length == 0)
                return null;
            return versions[versions.Length - 1];
        }
        public Version GetLatestInstalledVersion() {
            string[] versions = GetInstalledFullVersions();
            if(versions == null || versions.Length == 0)
                return null;
            string latestVersionString = versions[versions.Length - 1];
            if(string.IsNullOrEmpty(latestVersionString))
                return new Version(1, 0);
            // The Version constructor needs two to four numeric parts and throws otherwise;
            // "13.1.5" parses.
            Version latestVersion = new Version(latestVersionString);
            return CorrectRevisionNumber(latestVersion);
        }
        public bool CanShowNotificationsForInstalledVersion() {
            Version latestVersion = GetLatestInstalledVersion();
            return latestVersion >= new Version(StrVersion131);
        }
        public string GetLatestVersionRootDirectory() {
            // A null suffix makes GetRootDirectory give null for every group, so the result is
            // null.
            string latestVersionSuffix = GetLatestInstalledVersionSuffix();
            string[] productGroups = GetProductGroups();
            foreach(string productGroup in productGroups) {
                string rootDirectory = GetRootDirectory(productGroup, latestVersionSuffix);
                // The first group with a non-empty root wins.
                if(!string.IsNullOrEmpty(rootDirectory))
                    return rootDirectory;
            }
            return null;
        }
        public string GetLatestDataAssemblyPath() {
            string latestVersionRoot = GetLatestVersionRootDirectory();
            if(string.IsNullOrEmpty(latestVersionRoot))
                return null;
            // The search folder is <root>\Bin\Framework.
            string assemblyDirectory = Path.Combine(Path.Combine(latestVersionRoot, StrBin), StrFramework);
            // Gives null when the directory doesn't exist. When
            // several files match, which one comes first isn't defined.
            if(!Directory.Exists(assemblyDirectory))
                return null;
            string[] files = Directory.GetFiles(assemblyDirectory, StrDevExpressData);
            if(files == null || files.Length == 0)
                return null;
            return files[0];
        }
        public Assembly LoadDataAssembly() {
            string assemblyPath = GetLatestDataAssemblyPath();
            if(string.IsNullOrEmpty(assemblyPath))
                return null;
            try {
                // Any failure, such as a bad image or a load error, gives null without logging.
                return Assembly.LoadFrom(assemblyPath);
            }
            catch(Exception) {
                return null;
            }
        }
    }
}
