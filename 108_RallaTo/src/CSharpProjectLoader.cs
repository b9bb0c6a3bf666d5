/*
 * Loads a Visual Studio C# project through the shared base loader. It supplies a factory for C#
 * project elements and reads the DefineConstants value of the project's configuration into a
 * dictionary of symbols. The separator characters are handed to the base loader through the
 * Separator override.
 */
using EnvDTE;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace RallaTo
{
    public class CSharpProjectLoader : ProjectLoaderBase
    {
        #region Fields / Private properties / Private readonly properties

        private char[] _Separator = new[] {';', ',', ' '};

        #endregion
        #region Public Methods

        /// <summary>
        /// The as-cast gives null if the base loader returns an element that is not a
        /// CSharpProject.
        /// </summary>
        public override ProjectElement LoadProject(Project project)
        {
            CSharpProject baseProject = base.LoadProject(project) as CSharpProject;
            return baseProject;
        }

        #endregion
        #region Protected Methods

        protected override Dictionary<string, object> ReadDefines(Project project)
        {
            if (project == null)
                return null;

            Configuration projectConfiguration = base.GetConfiguration(project);
            if (projectConfiguration == null)
                return new Dictionary<string, object>();

            string projectDefines = projectConfiguration.Properties.Item("DefineConstants").Value as string;
            // A missing or empty value returns null, while a missing configuration returns an
            // empty dictionary.
            if (string.IsNullOrEmpty(projectDefines))
                return null;

            // For example, "DEBUG;TRACE, DEBUG" splits into DEBUG, TRACE, DEBUG and ends as two
            // entries.
            string[] defines = projectDefines.Split(Separator, System.StringSplitOptions.RemoveEmptyEntries);
            defines = ProjectLoaderBase.TrimAll(defines);
            
            Dictionary<string, object> result = new Dictionary<string, object>();
            // Duplicates are skipped so Add never throws, and each symbol maps to itself.
            foreach (string define in defines)
                if (!result.ContainsKey(define))
                    result.Add(define, define);

            return result;
        }

        
        protected override ProjectElement CreateProject(string name)
        {
            return new CSharpProject(name);
        }

        #endregion
        
        #region Protected Properties

        protected override char[] Separator { get { return _Separator; } }
        
        #endregion
    }
}
