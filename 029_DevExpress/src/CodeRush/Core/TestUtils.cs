/*
 * Test helpers that copy files embedded in a test assembly's manifest resources onto disk, and
 * delete them again afterwards. Resource names take the form "<assembly name>.<location>.<relative
 * name>". GetResourceNames lists the resources under a location, and GetResourcePath turns each
 * dotted remainder into a backslash-separated relative path while keeping a trailing extension or
 * listed special file name whole. PrepareTestSolution writes every listed resource beneath a temp
 * folder through ExtractResourceStream and rewrites Include paths in project files.
 * PrepareTestFile and DeleteTestFile handle single files directly in the temp root, and attribute
 * lookups link test methods to TestFile and TestSolution descriptions.
 */
#region Using Directives

using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.Resources;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.Common;
using System.ComponentModel.Design;
#endregion

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Static-only helper class, hidden from IntelliSense; the private constructor keeps it from
    /// being instantiated.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class TestUtils
    {
        private TestUtils()
        {
        }

        public static string GetFirstTestFilePath(MethodBase test)
        {
            return GetTestFilePath(test, 0);
        }
        /// <summary>
        /// Returns the FilePath of the TestFile at the given position in the method's attribute
        /// list, or an empty string for a null method or an index past the end; a negative index is
        /// not guarded.
        /// </summary>
        public static string GetTestFilePath(MethodBase test, int index)
        {
            if (test == null)
                return string.Empty;
            ArrayList files = GetTestFilesList(test);
            if (index < files.Count)
                return ((TestFile)files[index]).FilePath;
            else
                return string.Empty;
        }
        public static ArrayList GetTestFilesList(MethodBase method) // Gets all existing test file attributes on a test method
        {
            ArrayList ret = new ArrayList();
            if (method == null)
                return ret;
            // Inherited attributes are ignored (inherit is false), and each attribute found
            // becomes a new TestFile via TestFile.FromAttribute.
            object[] methodAttributes = method.GetCustomAttributes(typeof(TestFileAttribute), false);
            for (int i = 0; i < methodAttributes.Length; i++)
                if (methodAttributes[i] is TestFileAttribute)
                    ret.Add(TestFile.FromAttribute((TestFileAttribute)methodAttributes[i]));
            return ret;
        }

        public static TestFile[] GetTestFiles(System.Type type) // Gets all existing test file attributes on a test fixture methods
        {
            if (type == null)
                return new TestFile[0];

            ArrayList list = new ArrayList();
            // Only instance methods, public and non-public, are searched, so TestFile attributes
            // on static methods are never collected.
            MethodInfo[] methods = type.GetMethods(BindingFlags.Instance |
                                                   BindingFlags.Public |
                                                   BindingFlags.NonPublic);
            for (int i = 0; i < methods.Length; i++)
                list.AddRange(GetTestFilesList(methods[i]));
            TestFile[] ret = new TestFile[list.Count];
            list.CopyTo(ret);
            return ret;
        }
        /// <summary>
        /// Builds the manifest name of a single resource, for example assembly "MyTests", location
        /// "Data", name "a.cs" give "MyTests.Data.a.cs"; empty arguments throw instead of producing
        /// a malformed name.
        /// </summary>
        public static string GetResourceFullName(Assembly assembly, string location, string name)
        {
            if (assembly == null)
                throw new ArgumentNullException("Assembly is null.");

            if (location == null || location.Length == 0)
                throw new ArgumentNullException("Location is empty.");

            if (name == null || name.Length == 0)
                throw new ArgumentNullException("Name is empty.");

            AssemblyName assemblyName = assembly.GetName();

            return string.Format("{0}.{1}.{2}", assemblyName.Name, location, name);
        }
        /// <summary>
        /// Same as the three-argument form but without the name part, giving the prefix shared by
        /// every resource under the location, for example "MyTests.Data".
        /// </summary>
        public static string GetResourceFullName(Assembly assembly, string location)
        {
            if (assembly == null)
                throw new ArgumentNullException("Assembly is null.");

            if (location == null || location.Length == 0)
                throw new ArgumentNullException("Location is empty.");


            AssemblyName assemblyName = assembly.GetName();

            return string.Format("{0}.{1}", assemblyName.Name, location);
        }
        /// <summary>
        /// Confirms that the exact composed name exists among the manifest resources and returns
        /// it, or returns an empty string when it is absent; the comparison is exact and
        /// case-sensitive.
        /// </summary>
        public static string FindResourceName(Assembly assembly, string location, string name)
        {
            if (assembly == null)
                throw new ArgumentNullException("Assembly is null.");

            if (location == null || location.Length == 0)
                throw new ArgumentNullException("Location is empty.");

            if (name == null || name.Length == 0)
                throw new ArgumentNullException("Name is empty.");

            string[] resourceNames = assembly.GetManifestResourceNames();
            if (resourceNames.Length == 0)
                return string.Empty;

            string resourceFullName = GetResourceFullName(assembly, location, name);
            for (int i = 0; i < resourceNames.Length; i++)
                if (resourceFullName == resourceNames[i])
                    return resourceFullName;

            return string.Empty;
        }
        public static string GetResourcePath(string name)
        {
            return GetResourcePath(name, new string[] { });
        }

        /// <summary>
        /// True only when "." + name exactly matches one entry of the list, so it must be given the
        /// extension without its dot, for example "cs" against { ".cs" }.
        /// </summary>
        public static bool IsExtension(string[] extensions, string name)
        {
            if (extensions == null || extensions.Length == 0)
                return false;

            if (name == null || name.Length == 0)
                return false;

            string extension = "." + name;
            StringCollection exts = new StringCollection();
            exts.AddRange(extensions);
            return exts.Contains(extension);
        }
        public static string GetResourcePath(string name, string[] extensions)
        {
            return GetResourcePath(name, extensions, null);
        }

        /// <summary>
        /// Reports the first listed special name that ends the resource name; the comparison is
        /// case-sensitive, and a null list means no match.
        /// </summary>
        private static bool HasSpecificName(string name, string[] specificNames, out string specificName)
        {
            specificName = string.Empty;
            if (specificNames == null)
                return false;
            foreach (string sName in specificNames)
            {
                if (name.EndsWith(sName))
                {
                    specificName = sName;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Strips the first listed extension that ends the name, compared case-insensitively, and
        /// returns it through the out parameter exactly as spelled in the list rather than as it
        /// appeared in the name.
        /// </summary>
        private static string GetNameWithoutExtension(string name, string[] extensions, out string extension)
        {
            extension = string.Empty;

            foreach (string item in extensions)
            {
                if (name.EndsWith(item, StringComparison.CurrentCultureIgnoreCase))
                {
                    extension = item;
                    return name.Substring(0, name.Length - item.Length);
                }
            }

            return name;
        }
        /// <summary>
        /// Converts a dotted resource remainder into a relative file path. Example:
        /// "Folder.Sub.File.cs" with { ".cs" } loses ".cs", splits into Folder, Sub, File, and
        /// becomes "Folder\Sub\File.cs".
        /// </summary>
        public static string GetResourcePath(string name, string[] extensions, string[] specificNames)
        {
            if (name == null || name.Length == 0)
                return string.Empty;

            // A name with no dot cannot hold folders or an extension, so it is returned unchanged.
            if (name.IndexOf(".") < 0)
            {
                return name;
            }

            string suffix;
            // A listed special name is cut off first so its own dots are not turned into folders.
            // Example: "Dir.packages.config" with "packages.config" listed leaves "Dir.", which
            // later becomes "Dir\" + "packages.config".
            if (HasSpecificName(name, specificNames, out suffix) && !string.IsNullOrEmpty(suffix))
            {
                name = name.Substring(0, name.Length - suffix.Length);
            }

            string extension;

            // Stripping the extension before splitting keeps its dot from being treated as a
            // folder separator.
            name = GetNameWithoutExtension(name, extensions, out extension);

            string[] resources = name.Split('.');

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < resources.Length; i++)
            {
                if (i != 0)
                    builder.Append("\\");
                builder.Append(resources[i]);
            }
            // The suffix and the extension are re-appended after the path is joined, so they keep
            // their original dots.
            return builder.ToString() + suffix + extension;
        }
        #region Specific File Names
        /// <summary>
        /// Finds the first resource under the location prefix whose uppercased name ends with the
        /// given marker, reads it line by line, and returns one file name per line; it returns null
        /// when no such resource exists or it cannot be opened.
        /// </summary>
        private static string[] GetSpecialFileNames(string[] lResourceNames, Assembly assembly, string resourceFullName, string specialNamesResource)
        {
            string specificNamesResource = string.Empty;
            foreach (string resourceName in lResourceNames)
                if (resourceName.StartsWith(resourceFullName) &&
                    resourceName.ToUpper().EndsWith(specialNamesResource))
                {
                    specificNamesResource = resourceName;
                    break;
                }

            if (String.IsNullOrEmpty(specificNamesResource))
                return null;

            Stream stream = assembly.GetManifestResourceStream(specificNamesResource);
            if (stream == null)
                return null;
            using (StreamReader reader = new StreamReader(stream))
            {
                List<string> names = new List<string>();
                // Each line, including a blank one, becomes one entry of the returned array.
                while (!reader.EndOfStream)
                    names.Add(reader.ReadLine());
                return names.ToArray();
            }
        }

        private static string[] GetSpecificFileNames(string[] lResourceNames, Assembly assembly, string resourceFullName)
        {
            return GetSpecialFileNames(lResourceNames, assembly, resourceFullName, "SPECIFICFILENAMES.TXT");
        }

        private static string[] GetEmbeddedInPropertiesFileNames(string[] lResourceNames, Assembly assembly, string resourceFullName)
        {
            return GetSpecialFileNames(lResourceNames, assembly, resourceFullName, "EMBEDDEDINPROPERTIESFILENAMES.TXT");
        }
        #endregion        
        /// <summary>
        /// Maps each full manifest name under the location to its relative output path; it returns
        /// null, not an empty table, when the assembly embeds no resources at all.
        /// </summary>
        public static System.Collections.Hashtable GetResourceNames(Assembly assembly, string location,
                                                                    string[] extensions)
        {
            if (assembly == null)
                throw new ArgumentNullException("Assembly is null.");
            if (location == null || location.Length == 0)
                throw new ArgumentNullException("Location is empty.");

            string[] resourceNames = assembly.GetManifestResourceNames();
            // The special-names list is read from a companion text resource in the same location
            // and passed to every GetResourcePath call below.
            if (resourceNames.Length == 0)
                return null;

            Hashtable result = new Hashtable();
            string resourceFullName = GetResourceFullName(assembly, location);

            string[] specificNames = GetSpecificFileNames(resourceNames, assembly, resourceFullName);
            // The +1 skips the dot after the prefix. For "MyTests.Data" (12 characters) the
            // remainder of "MyTests.Data.Dir.a.cs" starts at index 13, giving "Dir.a.cs".
            int lNameIdx = resourceFullName.Length + 1;
            FillResourceNames(extensions, resourceNames, result, resourceFullName + ".", specificNames, lNameIdx);

            // The second pass adds names read from a text resource, which may have no manifest
            // stream of their own; ExtractResourceStream then falls back to the
            // Properties.Resources strings for them. Because Hashtable.Add throws on a duplicate
            // key, these names must not repeat a name from the first pass.
            string[] svab = GetEmbeddedInPropertiesFileNames(resourceNames, assembly, resourceFullName);
            FillResourceNames(extensions, svab, result, resourceFullName + ".", specificNames, lNameIdx);
            return result;
        }

        /// <summary>
        /// Adds an entry only for names that start with the prefix including its trailing dot, so
        /// "MyTests.DataX.a.cs" is not taken for location "Data"; a null list adds nothing.
        /// </summary>
        private static void FillResourceNames(string[] extensions, string[] lResourceNames, Hashtable lResult, string lResourceFullName,
            string[] specificNames, int lNameIdx)
        {
            if (lResourceNames == null)
                return;
            for (int e = 0; e < lResourceNames.Length; e++)
            {
                if (lResourceNames[e].StartsWith(lResourceFullName))
                {
                    string name = lResourceNames[e].Substring(lNameIdx);
                    lResult.Add(lResourceNames[e], GetResourcePath(name, extensions, specificNames));
                }
            }
        }

        public static Hashtable GetResourceNames(string location)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            return GetResourceNames(assembly, location, TestSolution.DefaultExtensions);
        }
        public static void PrepareTestSolution(Assembly assembly, string location)
        {
            PrepareTestSolution(assembly, location, TestSolution.DefaultExtensions);
        }
        public static void PrepareTestSolution(Assembly assembly, string location, string[] extensions)
        {
            PrepareTestSolution(assembly, location, extensions, Path.GetTempPath());
        }

        public static void PrepareTestSolution(Assembly assembly, string location, string[] extensions, string tempPath)
        {
            PrepareTestSolution(assembly, location, extensions, tempPath, null);
        }
        /// <summary>
        /// Extracts every resource under the location to tempPath\&lt;location as
        /// folders&gt;\&lt;relative path&gt;. Example: location "Tests.Data" and entry
        /// "Dir\a.csproj" under the system temp folder go to "%TEMP%\Tests\Data\Dir\a.csproj".
        /// </summary>
        public static void PrepareTestSolution(Assembly assembly, string location, string[] extensions, string tempPath, string fileName)
        {
            Assembly executingAssembly = assembly;

            Hashtable resources = GetResourceNames(executingAssembly, location, extensions);

            foreach (DictionaryEntry entry in resources)
            {
                string path = tempPath;
                // A null tempPath falls back to the system temp folder.
                if (path == null)
                    path = Path.GetTempPath();
                // The location's dots become folder separators so the extracted tree mirrors the
                // resource layout.
                string subfolderName = GetResourcePath(location, new string[] { });
                string appPath = Path.Combine(path, subfolderName);
                var unitTestPath = Path.Combine(appPath, (string)entry.Value);
                string resourceFullNameWithFileExtension = (string)entry.Key;
                ExtractResourceStream(executingAssembly, resourceFullNameWithFileExtension, unitTestPath);
                CorrectPaths(unitTestPath);
                // When fileName is given, extraction stops right after the first entry whose full
                // resource name contains it; since Hashtable enumeration order is not defined, the
                // set of entries written before that stop is not predictable.
                if (!string.IsNullOrEmpty(fileName) && resourceFullNameWithFileExtension.Contains(fileName))
                    return;
            }
        }

        /// <summary>
        /// Inherited TestSolution attributes count; when several apply, only the first returned by
        /// reflection is used, and null means the method has none.
        /// </summary>
        public static TestSolution GetTestSolution(MethodBase testMethod)
        {
            TestSolutionAttribute[] sln = ((TestSolutionAttribute[])testMethod.GetCustomAttributes(typeof(TestSolutionAttribute), true));
            if (sln.Length == 0)
                return null;

            var attribute = sln[0];
            return TestSolution.FromAttribute(attribute);
        }

        /// <summary>
        /// Sets up the solution from the assembly of the method's ReflectedType and returns the
        /// solution's FilePath, or an empty string when there is no method or no attribute.
        /// </summary>
        public static string PrepareTestSolution(MethodBase testMethod)
        {
            if (testMethod == null)
                return string.Empty;
            TestSolution solution = GetTestSolution(testMethod);
            if (solution == null)
                return string.Empty;
            var assembly = testMethod.ReflectedType.Assembly;
            solution.SetUp(assembly);
            return solution.FilePath;
        }

        public static void CleanUpTestSolution(MethodBase testMethod)
        {
            if (testMethod == null)
                return;
            TestSolution solution = GetTestSolution(testMethod);
            if (solution == null)
                return;
            solution.TearDown();
        }

        /// <summary>
        /// Deletes the folder recursively; any failure, such as a locked file, is swallowed, so the
        /// folder may remain afterwards.
        /// </summary>
        public static void DeleteTestSolution(string folderPath)
        {
            if (Directory.Exists(folderPath))
                try
                {
                    Directory.Delete(folderPath, true);
                }
                catch
                {
                }
        }
        /// <summary>
        /// Writes a manifest resource to path, creating missing parent folders and overwriting an
        /// existing file (FileMode.Create); the data is copied in 1024-byte chunks until Read
        /// returns 0.
        /// </summary>
        public static void ExtractResourceStream(Assembly assembly, string name, string path)
        {
            Stream stream = assembly.GetManifestResourceStream(name);
            if (stream == null)
            {
                // Fallback for names that exist only as string entries in
                // "<AssemblyName>.Properties.Resources". Like the stream branch, this branch
                // creates the target directory when it is missing.
                var resourceManager = new ResourceManager(
                    string.Format("{0}.Properties.Resources", assembly.GetName().Name),
                    assembly);
                // The full resource name itself is used as the key into the string table.
                string str = resourceManager.GetString(name);
                string dir = Path.GetDirectoryName(path);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                File.WriteAllText(path, str);
                return;
            }
            using (stream)
            {
                string dir = Path.GetDirectoryName(path);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    int read = 0;
                    byte[] buffer = new byte[1024];

                    do
                    {
                        read = stream.Read(buffer, 0, buffer.Length);
                        if (read < 0)
                            return;
                        else
                            fileStream.Write(buffer, 0, read);
                    }
                    while (read > 0);
                }
            }
        }
        /// <summary>
        /// Only files whose extension ends in "proj" are touched; every Include="..." value in them
        /// has its spaces replaced with underscores, so Include="My File.cs" becomes
        /// Include="My_File.cs".
        /// </summary>
        static void CorrectPaths(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            if (!Path.GetExtension(path).EndsWith("proj"))
                return;

            string pathData = File.ReadAllText(path);
            // \b keeps attributes whose name merely ends with Include, such as a hypothetical
            // PreInclude, from matching.
            pathData = Regex.Replace(pathData, @"\bInclude=""(?<path>[^""]+)""", ReplaceSpaceInPath);
            File.WriteAllText(path, pathData);
        }

        static string ReplaceSpaceInPath(Match match)
        {
            string value = match.Result("${path}").Replace(" ", "_");
            return "Include=\"" + value + "\"";
        }

        /// <summary>
        /// Extracts one named resource directly into the root of the system temp folder under its
        /// plain name, without the location folders PrepareTestSolution uses; it throws when the
        /// resource cannot be found.
        /// </summary>
        public static void PrepareTestFile(Assembly assembly, string location, string name)
        {
            if (assembly == null)
                throw new ArgumentNullException("Assembly is null.");

            if (location == null || location.Length == 0)
                throw new ArgumentNullException("Location is empty.");

            if (name == null || name.Length == 0)
                throw new ArgumentNullException("Name is empty.");

            Assembly executingAssembly = assembly;
            string resourceName = FindResourceName(executingAssembly, location, name);
            if (resourceName == string.Empty ||
                resourceName.Length == 0)
                throw new Exception(string.Format("Resource {0} is not found in {1}.",
                    name, assembly.FullName));

            // DeleteTestFile builds the same temp-root path, so it removes what this method wrote.
            string path = Path.GetTempPath();
            var tempFileName = Path.Combine(path, name);
            ExtractResourceStream(executingAssembly, resourceName, tempFileName);
        }
        /// <summary>
        /// Extracts every TestFile declared on the fixture's instance methods, using each file's
        /// Location and FileName; a missing resource stops the loop with an exception.
        /// </summary>
        public static void PrepareTestFiles(Assembly assembly, object fixture)
        {
            if (fixture == null)
                return;
            TestFile[] testFiles = GetTestFiles(fixture.GetType());
            for (int e = 0; e < testFiles.Length; e++)
                PrepareTestFile(assembly, testFiles[e].Location, testFiles[e].FileName);
        }
        /// <summary>
        /// Removes the temp-root copy written by PrepareTestFile if it exists; an empty name
        /// throws.
        /// </summary>
        public static void DeleteTestFile(string name)
        {
            if (name == null || name.Length == 0)
                throw new ArgumentNullException("Name is empty.");
            string path = Path.GetTempPath();
            var tempFileName = Path.Combine(path, name);
            if (File.Exists(tempFileName))
                File.Delete(tempFileName);
        }
        public static void DeleteTestFiles(object fixture)
        {
            if (fixture == null)
                return;
            TestFile[] testFiles = GetTestFiles(fixture.GetType());
            foreach (TestFile item in testFiles)
                DeleteTestFile(item.FileName);
        }
        /// <summary>
        /// An empty server name looks the ProgID up locally. Type.GetTypeFromProgID returns null
        /// for an unknown ProgID, so CreateObject then fails inside Activator.CreateInstance.
        /// </summary>
        public static Type GetTypeFromProgID(string progID, string serverName)
        {
            Type type = null;
            if (serverName == null || serverName.Length == 0)
            {
                type = Type.GetTypeFromProgID(progID);
            }
            else
            {
                type = Type.GetTypeFromProgID(progID, serverName);
            }
            return type;
        }
        public static object CreateObject(string progID, string serverName)
        {
            Type type = GetTypeFromProgID(progID, serverName);
            return Activator.CreateInstance(type);
        }
        public static object GetActiveObject(string progID)
        {
            return Marshal.GetActiveObject(progID);
        }

        /// <summary>
        /// Maps each listed VisualStudioVersion value to its version-number string; any other
        /// value, including Unknown, gives an empty string.
        /// </summary>
        public static string VSVersionToString(VisualStudioVersion version)
        {
            switch (version)
            {
                case VisualStudioVersion.VS2002:
                    return "7.0";
                case VisualStudioVersion.VS2003:
                    return "7.1";
                case VisualStudioVersion.VS2005:
                    return "8.0";
                case VisualStudioVersion.VS2008:
                    return "9.0";
                case VisualStudioVersion.VS2010:
                    return "10.0";
                case VisualStudioVersion.VS2012:
                    return "11.0";
                case VisualStudioVersion.VS2013:
                    return "12.0";
                case VisualStudioVersion.VS2015:
                    return "14.0";
                default:
                    return string.Empty;
            }
        }


        /// <summary>
        /// Pairs every name with the same path in a new TestFile; an empty path or an empty name
        /// list gives an empty array.
        /// </summary>
        public static TestFile[] GetTestProjectFiles(string path, string[] names)
        {
            if (path == null || path.Length == 0)
                return new TestFile[0];
            if (names == null || names.Length == 0)
                return new TestFile[0];
            TestFile[] files = new TestFile[names.Length];
            for (int i = 0; i < names.Length; i++)
                files[i] = new TestFile(path, names[i]);
            return files;
        }

        /// <summary>
        /// Calls SetUp and TearDown on each TestFile in array order; a null argument makes either
        /// method do nothing.
        /// </summary>
        public static void ExtractTestFiles(Assembly assembly, TestFile[] files)
        {
            if (assembly == null)
                return;
            if (files == null)
                return;
            for (int i = 0; i < files.Length; i++)
                files[i].SetUp(assembly);
        }

        public static void DeleteTestFiles(TestFile[] files)
        {
            if (files == null)
                return;
            for (int i = 0; i < files.Length; i++)
                files[i].TearDown();
        }


    }

    /// <summary>
    /// Marks a test method with optional lower and upper bounds on the running VisualStudioVersion;
    /// Unknown, the default for both, means that bound is not applied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class VersionSpecificAttribute : Attribute
    {
        public VersionSpecificAttribute()
        {
        }
        /// <summary>
        /// Returns false as soon as a set bound fails the check in CodeRush.VSSettings, and true
        /// when no bound is set or every set bound passes.
        /// </summary>
        public bool IsValid()
        {
            if (_AtLeast != VisualStudioVersion.Unknown)
                if (!CodeRush.VSSettings.VersionAtLeast(_AtLeast)) return false;
            if (_AtMost != VisualStudioVersion.Unknown)
                if (!CodeRush.VSSettings.VersionAtMost(_AtMost)) return false;
            return true;
        }
        VisualStudioVersion _AtLeast = VisualStudioVersion.Unknown;
        VisualStudioVersion _AtMost = VisualStudioVersion.Unknown;

        public VisualStudioVersion AtLeast
        {
            get { return _AtLeast; }
            set { _AtLeast = value; }
        }
        public VisualStudioVersion AtMost
        {
            get { return _AtMost; }
            set { _AtMost = value; }
        }
    }
}
