/*
 * Holds one solution's test-run data and, as a MarshalByRefObject, is passed across application
 * domains by reference: ProjectData keyed by project name, a path per unit-test provider,
 * free-form string properties and a listener. The three dictionaries are created lazily on the
 * first write, so every reader treats a null dictionary as empty and returns null, an empty array
 * or an empty sequence. CleanUp tears everything down, calling CleanUp on each ProjectData first;
 * later writes simply recreate the dictionaries. Enumerating the object yields the ProjectData
 * values, which HasFramework scans.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
namespace DevExpress.CodeRush.Core.Testing
{
    [Serializable]
    public class SolutionData : MarshalByRefObject, IEnumerable<ProjectData>
    {
        IUnitTestExecuteListener _Listener;
        Dictionary<string, ProjectData> _ProjectsData;
        Dictionary<UnitTestProvider, string> _FrameworkPaths;
        Dictionary<string, string> _Properties;
        public SolutionData(IUnitTestExecuteListener listener)
        {
            _Listener = listener;
        }

        /// <summary>
        /// The first ProjectData registered for a project name stays; later calls for the same name
        /// are silently ignored rather than replacing it.
        /// </summary>
        public void SetProjectData(string project, ProjectData projectData)
        {
            if (_ProjectsData == null)
                _ProjectsData = new Dictionary<string, ProjectData>();
            if (_ProjectsData.ContainsKey(project)) return;
            _ProjectsData.Add(project, projectData);
        }

        /// <summary>
        /// A null provider is dropped, and as with projects the first path stored for a provider
        /// wins over later ones.
        /// </summary>
        public void SetFrameworkPath(UnitTestProvider provider, string path)
        {
            if (provider == null) return;
            if (_FrameworkPaths == null)
                _FrameworkPaths = new Dictionary<UnitTestProvider, string>();
            if (_FrameworkPaths.ContainsKey(provider)) return;
            _FrameworkPaths.Add(provider, path);
        }

        public string GetFrameworkPath(UnitTestProvider provider)
        {
            if (_FrameworkPaths == null || provider == null) return null;
            string path;
            if (_FrameworkPaths.TryGetValue(provider, out path))
                return path;
            return null;
        }

        /// <summary>
        /// Each ProjectData gets its own CleanUp before the maps are emptied and released;
        /// afterwards Listener returns null and all lookups behave as if nothing had been set.
        /// </summary>
        public void CleanUp()
        {
            if (_ProjectsData != null)
            {
                foreach (KeyValuePair<string, ProjectData> pair in _ProjectsData)
                    pair.Value.CleanUp();
                _ProjectsData.Clear();
            }
            if (_FrameworkPaths != null)
                _FrameworkPaths.Clear();
            if (_Properties != null)
                _Properties.Clear();
            _Listener = null;
            _ProjectsData = null;
            _FrameworkPaths = null;
            _Properties = null;
        }

        /// <summary>
        /// Returning null gives the remote object an unlimited lease, so its proxy does not expire
        /// while another domain still holds it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Adds the properties.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public void AddProperty(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) return;

            if (_Properties == null)
                _Properties = new Dictionary<string, string>();
            // Indexer assignment overwrites, so unlike projects and framework paths the last value
            // set for a name wins; null or empty names never reach this line.
            _Properties[name] = value;
        }

        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public string GetProperty(string name)
        {
            if (string.IsNullOrEmpty(name) || _Properties == null) return null;

            string result;
            if (_Properties.TryGetValue(name, out result))
                return result;
            return null;
        }

        /// <summary>
        /// Scans the ProjectData values through this object's enumerator; with no project data it
        /// returns false.
        /// </summary>
        public bool HasFramework(TargetFramework framework)
        {
            foreach (ProjectData data in this)
            {
                if (data.TargetFramework == framework)
                    return true;
            }
            return false;
        }

        public ProjectData this[string project]
        {
            get
            {
                // Null or empty names and unknown projects yield null instead of throwing.
                if (_ProjectsData == null || string.IsNullOrEmpty(project)) return null;
                ProjectData result;
                if (_ProjectsData.TryGetValue(project, out result))
                    return result;
                return null;
            }
        }

        public IUnitTestExecuteListener Listener
        {
            get
            {
                return _Listener;
            }
        }

        public string[] Projects
        {
            get
            {
                List<string> result = new List<string>();
                if (_ProjectsData != null)
                {
                    // The dictionary enumerator is boxed into IDictionaryEnumerator so Key can be
                    // read without the pair type; array order follows the dictionary's enumeration
                    // order.
                    System.Collections.IDictionaryEnumerator pairs = _ProjectsData.GetEnumerator();
                    while (pairs.MoveNext())
                    {
                        result.Add(pairs.Key as string);
                    }
                }
                return result.ToArray();
            }
        }


        public IEnumerable<KeyValuePair<string, string>> Properties
        {
            get
            {
                // Before any property is added, or after CleanUp, the sequence is simply empty.
                if (_Properties == null) yield break;
                foreach (KeyValuePair<string, string> pair in _Properties)
                    yield return pair;

            }
        }

        #region IEnumerable<ProjectData> Members

        public IEnumerator<ProjectData> GetEnumerator()
        {
            if (_ProjectsData == null) yield break;
            foreach (KeyValuePair<string, ProjectData> pair in _ProjectsData)
                yield return pair.Value;
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
