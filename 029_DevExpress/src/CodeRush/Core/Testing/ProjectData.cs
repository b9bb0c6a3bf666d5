/*
 * Collects the settings needed to run the unit tests of one project. The constructor looks up the
 * built assembly path, an optional XAP path, the target framework and the target platform from
 * Visual Studio and CodeRush project data. Callers then add filters and providers, and GetTestData
 * copies these values, together with the solution's listener and properties, into an
 * ExecuteTestData for one provider. CleanUp empties the lists and drops the references. After
 * that, GetTestData returns null and AddFilter does nothing. As a MarshalByRefObject with an
 * unlimited lease, it can be used across remoting boundaries.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Testing
{
    [System.Serializable]
    public class ProjectData : System.MarshalByRefObject
    {
        /// <summary>
        /// SetFramework compares this value with the project's type GUIDs, and a match selects
        /// Silverlight.
        /// </summary>
        const string STR_SilverlightProjectGuid = "{A1591282-1198-4647-A2B1-27E5FF5F6F3B}";
        /// <summary>
        /// Created in the constructor and set to null only by CleanUp. Once it is null, AddFilter
        /// ignores new filters.
        /// </summary>
        List<ITestFilter> _Filters;
        /// <summary>
        /// AddProvider creates this list lazily, so Providers returns null until a provider is
        /// added.
        /// </summary>
        List<UnitTestProvider> _Providers;
        SolutionData _SolutionData;
        string _AssemblyLocation;
        /// <summary>
        /// Stays null unless both a XAP name and an assembly location were found.
        /// </summary>
        string _XapFileName;
        /// <summary>
        /// Keeps its default enum value when SetFramework finds no solution, no matching project,
        /// or a framework older than 4.0.
        /// </summary>
        TargetFramework _TargetFramework;
        TargetPlatform _TargetPlatform;

        public ProjectData(SolutionData solutionData, string projectName, bool force64)
        {
            _Filters = new List<ITestFilter>();
            _SolutionData = solutionData;
            _AssemblyLocation = AssemblySearcher.FindByProjectName(projectName);
            var xapFileName = GetXapFileName(projectName);
            // The XAP file is taken to sit beside the built assembly. For example, an assembly at
            // bin\Test.dll and a XAP name Test.xap give bin\Test.xap.
            if (!string.IsNullOrEmpty(xapFileName) && !string.IsNullOrEmpty(_AssemblyLocation))
                _XapFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_AssemblyLocation), xapFileName);
            SetFramework(projectName);
            SetTargetPlatform(projectName, force64);
        }
        string GetXapFileName(string projectName)
        {
            // Only VS2012 and VS2013 are asked for a XAP name; any other version yields an empty
            // string.
            if (VisualStudioManager.Version != DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2012
                && VisualStudioManager.Version != DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2013)
            {
                return string.Empty;
            }

            EnvDTE.Project project = CodeRush.Solution.FindEnvDTEProject(projectName);
            if (project == null) return string.Empty;
            // Any exception while reading the DTE properties is swallowed and treated as having no
            // XAP name.
            try
            {
                foreach (EnvDTE.Property prop in project.Properties)
                {
                    if (prop != null && prop.Name == "SilverlightProject.XapFilename" && prop.Value != null)
                        return prop.Value.ToString();
                }
            }
            catch { }
            return string.Empty;
        }
        void SetFramework(string projectName)
        {
            if (CodeRush.Source.ActiveSolution == null) return;

            ProjectElement proj = CodeRush.Source.ActiveSolution.GetProjectByFullName(projectName);
            if (proj == null) return;

            // The Silverlight check comes first, so a Silverlight project that targets a 4.x
            // version is still reported as Silverlight.
            if (proj.ProjectTypeGuids.Contains(STR_SilverlightProjectGuid))
            {
                _TargetFramework = TargetFramework.Silverlight;
                return;
            }
   
            // Every 4.x version (4.5.1 is read as Framework4_5, 4.7.2 as Framework4_7) runs on the 4.0 runtime.
            if (proj.TargetFramework >= FrameworkVersion.Framework4_0)
            {
                _TargetFramework = TargetFramework.Net4;
                return;
            }
        }
        void SetTargetPlatform(string projectName, bool force64)
        {
            EnvDTE.Project project = CodeRush.Solution.FindEnvDTEProject(projectName);

            if (project == null || project.ConfigurationManager == null || project.ConfigurationManager.ActiveConfiguration == null)
                return;

            // Stays true when there is no PlatformTarget property or its value is neither x86 nor
            // x64, such as AnyCPU. In that case force64 picks the platform below.
            bool success = true;
            foreach (EnvDTE.Property prop in project.ConfigurationManager.ActiveConfiguration.Properties)
            {
                // Only the first PlatformTarget property is examined; the final break ends the
                // loop on it whatever its value.
                if (prop.Name != "PlatformTarget") continue;
                
                object value = prop.Value;

                if (value.Equals("x86"))
                {
                    success = false;                    
                    _TargetPlatform = TargetPlatform.x86;
                    break;
                }

                if (value.Equals("x64"))
                {
                    success = false;
                    _TargetPlatform = TargetPlatform.x64;
                    break;
                }
                break;
            }
            // For example, a project set to AnyCPU with force64 true ends as x64, while one set to
            // x86 stays x86 regardless of force64.
            if (success)
                _TargetPlatform = force64 ? TargetPlatform.x64 : TargetPlatform.x86;
        }
        public void AddFilter(ITestFilter filter)
        {
            if (filter == null || _Filters == null) return;
            _Filters.Add(filter);
        }
        public void AddProvider(UnitTestProvider provider)
        {
            if (provider == null) return;

            // Unlike AddFilter, this recreates the list even after CleanUp has set it to null.
            if (_Providers == null)
                _Providers = new List<UnitTestProvider>();

            _Providers.Add(provider);
        }
        public ExecuteTestData GetTestData(string frameworkPath, string project, UnitTestProvider provider)
        {
            // Returns null for missing arguments. It also returns null after CleanUp, because
            // CleanUp clears the assembly location, filters and solution reference checked on the
            // next line.
            if (string.IsNullOrEmpty(frameworkPath) || string.IsNullOrEmpty(project) || provider == null) return null;
            if (string.IsNullOrEmpty(_AssemblyLocation) || _Filters == null || _SolutionData == null) return null;

            ExecuteTestData executeData = new ExecuteTestData();
            executeData.AssemblyLocation = _AssemblyLocation;
            executeData.Filters = _Filters;
            executeData.FrameworkPath = frameworkPath;
            executeData.Listener = _SolutionData.Listener;
            executeData.ProviderName = provider.ProviderName;
            executeData.ProjectName = project;
            executeData.XapFileName = _XapFileName;
            // Each solution-level property is copied into the test data one key and value pair at
            // a time.
            foreach (KeyValuePair<string, string> pair in _SolutionData.Properties)
                executeData.AddProperty(pair.Key, pair.Value);

            return executeData;
        }
        public void CleanUp()
        {
            if (_Filters != null)
                _Filters.Clear();
            if (_Providers != null)
                _Providers.Clear();

            _Filters = null;
            _Providers = null;
            _SolutionData = null;
            _AssemblyLocation = null;
        }
        public override object InitializeLifetimeService()
        {
            // Returning null gives the remoting lease no expiry, so the object is not disconnected
            // when a lease would otherwise time out.
            return null;
        }
        
        public IEnumerable<ITestFilter> Filters { get { return _Filters; } }
        public IEnumerable<UnitTestProvider> Providers { get { return _Providers; } }
        public string AssemblyName { get; set; }
        public TargetPlatform TargetPlatform { get { return _TargetPlatform; } }
        public TargetFramework TargetFramework { get { return _TargetFramework; } }
    }
}
