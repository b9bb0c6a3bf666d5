/*
 * Creates and manages a Visual Studio solution for tests through the CodeRush DTE application
 * object. The default constructor closes any open solution and creates TestSolution.sln in a new
 * temp folder named ZenmeRix_TestN, then asserts that it is open. Create also fires the
 * solution-opened notification. TestProject reads DirectoryPath, DefaultName and ProjectCount and
 * increments ProjectCount. Close without saving hands the folder to the cleanup helper and clears
 * the path and solution, after which Open returns without doing anything.
 */
using System.IO;

using EnvDTE;

using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Testing {
    public class TestSolution {
        private const string SolutionName = "TestSolution.sln";
        private string m_DirectoryPath;
        private EnvDTE.Solution m_Solution;
        private bool _SaveFirst = false;
        private int _ProjectCount = 0;
        private string _DefaultName = SolutionName;
        public TestSolution() {
            m_DirectoryPath = CreateUniqueSolutionDirectoryPath();
            m_Solution = DevExpress.CodeRush.Core.CodeRush.ApplicationObject.Solution;
            if (m_Solution.IsOpen)
                m_Solution.Close(_SaveFirst);
            m_Solution.Create(m_DirectoryPath, SolutionName);
            Assert.IsTrue(m_Solution.IsOpen, "TestSolution is not open.");
            _ProjectCount = 0;
        }
        /// <summary>
        /// Unlike the default constructor, this one neither closes an open solution nor creates the
        /// folder, and it does not assert that the solution is open.
        /// </summary>
        public TestSolution(string solutionDistanation, string solutionName) {
            m_DirectoryPath = solutionDistanation;
            m_Solution = DevExpress.CodeRush.Core.CodeRush.ApplicationObject.Solution;
            m_Solution.Create(m_DirectoryPath, solutionName);
            _DefaultName = solutionName;
        }
        static public TestSolution Create() {
            TestSolution result = new TestSolution();
            SolutionHelper.FireSolutionOpened();
            return result;
        }
        static private string CreateUniqueSolutionDirectoryPath() {
            string tmpDir = Path.GetTempPath();
            int index = 1;
            string result;
            // Example: if ZenmeRix_Test1 and ZenmeRix_Test2 exist, ZenmeRix_Test3 is created.
            do {
                result = Path.Combine(tmpDir, "ZenmeRix_Test" + index++);
            }
            while (Directory.Exists(result));
            Directory.CreateDirectory(result);
            return result;
        }
        /// <summary>
        /// Opens the solution only when a name and a folder are set and the solution exists but is
        /// closed. The file opened is the folder combined with DefaultName.
        /// </summary>
        public void Open() {
            if (_DefaultName == null || _DefaultName == string.Empty || m_DirectoryPath == null || m_DirectoryPath == string.Empty)
                return;
            if (m_Solution == null || m_Solution.IsOpen)
                return;
            string slnPath = Path.Combine(m_DirectoryPath, _DefaultName);
            if (slnPath == null || slnPath == string.Empty)
                return;
            m_Solution.Open(slnPath);
        }
        /// <summary>
        /// When SaveFirst is false, the folder is queued for cleanup and both fields are set to
        /// null; calling Close again then throws, because m_Solution is null. When SaveFirst is
        /// true, the fields are kept so that Open can reopen the solution.
        /// </summary>
        public void Close() {
            if (!m_Solution.IsOpen)
                return;
            m_Solution.Close(_SaveFirst);
            if (_SaveFirst == false) {
                FileCleanUpHelper.AddDirectory(m_DirectoryPath);
                m_DirectoryPath = null;
                m_Solution = null;
            }
        }
        public bool SaveFirst {
            get { return _SaveFirst; }
            set { _SaveFirst = value; }
        }
        public TestProject AddProject(Language language) {
            return new TestProject(this, language);
        }
        public TestProject AddProject(string name, Language language) {
            return new TestProject(this, language, name);
        }
        public string DirectoryPath {
            get {
                return m_DirectoryPath;
            }
            set {
                m_DirectoryPath = value;
            }
        }
        public string DefaultName {
            get { return _DefaultName; }
            set { _DefaultName = value; }
        }
        /// <summary>
        /// Incremented by each TestProject constructor after it chooses its project name.
        /// </summary>
        internal int ProjectCount {
            get { return _ProjectCount; }
            set { _ProjectCount = value; }
        }
        public EnvDTE.Solution Solution {
            get { return m_Solution; }
        }
    }
}
