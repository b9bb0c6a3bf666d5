/*
 * Keeps the consolidation settings: two capped name-to-enabled lists, one of projects and one of
 * classes keyed as project path, a "|" and class name, plus an engine options object. Load reads
 * both lists from storage, trims each to 30 entries, reads the engine options and writes the lists
 * back; Save writes all three. Adding or renaming entries saves only the changed list through
 * OptCodeConsolidation.Storage. Static helpers add consolidated line counts to a statistics
 * counter in the engine's storage.
 */
namespace Refactor_Consolidation
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    using DevExpress.Refactor.Core;

    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Core.Replacement;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

    #endregion

    /// <summary>
    /// Contains the consolidation projects and duplicate clases options.
    /// </summary>
    internal class ConsolidationOptions
    {
        #region Private Fields & Constants

        /// <summary>
        /// Section that holds every list entry.
        /// </summary>
        private const string STR_General = "General";

        /// <summary>
        /// The count key holds how many entries were written; the name and enabled keys get the
        /// entry index appended, as in ProjectName0 and ProjectEnabled0.
        /// </summary>
        private const string STR_ProjectsCount = "ProjectsCount";
        private const string STR_ProjectName   = "ProjectName";
        private const string STR_ProjectEnabled = "ProjectEnabled";

        private const string STR_ClassesCount = "ClassesCount";
        private const string STR_ClassName    = "ClassName";
        private const string STR_ClassEnabled = "ClassEnabled";

        /// <summary>
        /// Joins project path and class name in Classes keys; splitting uses its first occurrence.
        /// </summary>
        private const string STR_ProjectAndClassSeparator = "|";
        /// <summary>
        /// Cap on the entries of each list, enforced by CheckMaxSize.
        /// </summary>
        private const int    MAXITEMSCOUNT                = 30;

        private Dictionary<string, bool> _Projects;
        private Dictionary<string, bool> _Classes;
        private DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.ConsolidationOptions _Options;

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Gives the engine options the same values LoadConsolidationOptions falls back to, so a
        /// fresh instance and a load from empty storage match: no parameter limits or parameter
        /// object, limits of 6 parameters and 3 type parameters, type parameters moved into the
        /// first class.
        /// </summary>
        public ConsolidationOptions()
        {
            this._Projects = new Dictionary<string, bool>();
            this._Classes = new Dictionary<string, bool>();
            EngineOptions.LimitMaximumNumberOfIntroducedParameters = false;
            EngineOptions.LimitMaximumNumberOfIntroducedTypeParameters = false;
            EngineOptions.IntroduceParameterObjectForIntroducedParameters = false;
            EngineOptions.MaximumNumberOfIntroducedParameters = 6;
            EngineOptions.MaximumNumberOfIntroducedTypeParameters = 3;
            EngineOptions.MoveIntroducedTypeParametersInto = MoveIntroducedTypeParametersInto.FirstClass;
            EngineOptions.DependencyMembersConsolidation = DependencyMembersConsolidation.DuplicateInIntroducedTypes;
            EngineOptions.MemberReferencesConsolidation = MemberReferencesConsolidation.UseIntroducedMembers;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads must come before SaveLists, because SaveLists disposes the storage; the caller
        /// must not use it afterwards. Loading into a non-empty instance adds to the existing
        /// entries, and a name already present makes Dictionary.Add throw.
        /// </summary>
        internal void Load(DecoupledStorage storage)
        {
            LoadData(storage, _Projects, STR_ProjectsCount, STR_ProjectName, STR_ProjectEnabled);
            LoadData(storage, _Classes, STR_ClassesCount, STR_ClassName, STR_ClassEnabled);
            CheckMaxSize(_Projects);
            CheckMaxSize(_Classes);
            LoadConsolidationOptions(storage);
            SaveLists(storage);
        }

        /// <summary>
        /// Reads the stored count, 0 when absent, then each indexed name and flag.
        /// </summary>
        private void LoadData(DecoupledStorage storage, Dictionary<string, bool> targetDictionary, string itemsCount, string itemName, string itemEnabled)
        {
            int count = storage.ReadInt32(STR_General, itemsCount, 0);
            for (int i = 0; i < count; i++)
            {
                string index = i.ToString();
                string name = storage.ReadString(STR_General, itemName + index);
                bool enabled = storage.ReadBoolean(STR_General, itemEnabled + index);
                targetDictionary.Add(name, enabled);
            }
        }
        internal void SaveProjects(DecoupledStorage storage)
        {
            this.SaveData(storage, this._Projects, STR_ProjectsCount, STR_ProjectName, STR_ProjectEnabled);
        }
        /// <summary>
        /// Uses the shared OptCodeConsolidation.Storage and, unlike SaveLists and Save, does not
        /// dispose it.
        /// </summary>
        internal void SaveProjects()
        {
            this.SaveProjects(OptCodeConsolidation.Storage);
        }
        internal void SaveClasses()
        {
            this.SaveClasses(OptCodeConsolidation.Storage);
        }

        internal void SaveClasses(DecoupledStorage storage)
        {
            this.SaveData(storage, this._Classes, STR_ClassesCount, STR_ClassName, STR_ClassEnabled);
        }

        /// <summary>
        /// Writes both lists, then disposes the given storage.
        /// </summary>
        internal void SaveLists(DecoupledStorage storage)
        {
            using (storage)
            {
                this.SaveProjects(storage);
                this.SaveClasses(storage);
            }

        }
        /// <summary>
        /// Writes both lists and the engine options, then disposes the given storage.
        /// </summary>
        internal void Save(DecoupledStorage storage)
        {
            using (storage)
            {
                this.SaveProjects(storage);
                this.SaveClasses(storage);
                this.SaveConsolidationOptions(storage);
            }
        }

        /// <summary>
        /// Each value falls back to the constructor's default when its key is missing from the
        /// ConsolidationEngineOptions section.
        /// </summary>
        private void LoadConsolidationOptions(DecoupledStorage storage)
        {
            EngineOptions.LimitMaximumNumberOfIntroducedParameters = storage.ReadBoolean("ConsolidationEngineOptions", "LimitMaximumNumberOfIntroducedParameters", false);
            EngineOptions.LimitMaximumNumberOfIntroducedTypeParameters = storage.ReadBoolean("ConsolidationEngineOptions", "LimitMaximumNumberOfIntroducedTypeParameters", false);
            EngineOptions.IntroduceParameterObjectForIntroducedParameters = storage.ReadBoolean("ConsolidationEngineOptions", "IntroduceParameterObjectForIntroducedParameters", false);
            EngineOptions.MaximumNumberOfIntroducedParameters = storage.ReadInt32("ConsolidationEngineOptions", "MaximumNumberOfIntroducedParameters", 6);
            EngineOptions.MaximumNumberOfIntroducedTypeParameters = storage.ReadInt32("ConsolidationEngineOptions", "MaximumNumberOfIntroducedTypeParameters", 3);
            EngineOptions.MoveIntroducedTypeParametersInto = storage.ReadEnum<MoveIntroducedTypeParametersInto>("ConsolidationEngineOptions", "MoveIntroducedTypeParametersInto", MoveIntroducedTypeParametersInto.FirstClass);
            EngineOptions.DependencyMembersConsolidation = storage.ReadEnum<DependencyMembersConsolidation>("ConsolidationEngineOptions", "DependencyMembersConsolidation", DependencyMembersConsolidation.DuplicateInIntroducedTypes);
            EngineOptions.MemberReferencesConsolidation = storage.ReadEnum<MemberReferencesConsolidation>("ConsolidationEngineOptions", "MemberReferencesConsolidation", MemberReferencesConsolidation.UseIntroducedMembers);
        }

        /// <summary>
        /// Uses the same section and keys as LoadConsolidationOptions, so a save followed by a load
        /// restores every engine option.
        /// </summary>
        private void SaveConsolidationOptions(DecoupledStorage storage)
        {
            storage.WriteBoolean("ConsolidationEngineOptions", "LimitMaximumNumberOfIntroducedParameters", EngineOptions.LimitMaximumNumberOfIntroducedParameters);
            storage.WriteBoolean("ConsolidationEngineOptions", "LimitMaximumNumberOfIntroducedTypeParameters", EngineOptions.LimitMaximumNumberOfIntroducedTypeParameters);
            storage.WriteBoolean("ConsolidationEngineOptions", "IntroduceParameterObjectForIntroducedParameters", EngineOptions.IntroduceParameterObjectForIntroducedParameters);
            storage.WriteInt32("ConsolidationEngineOptions", "MaximumNumberOfIntroducedParameters", EngineOptions.MaximumNumberOfIntroducedParameters);
            storage.WriteInt32("ConsolidationEngineOptions", "MaximumNumberOfIntroducedTypeParameters", EngineOptions.MaximumNumberOfIntroducedTypeParameters);
            storage.WriteEnum("ConsolidationEngineOptions", "MoveIntroducedTypeParametersInto", EngineOptions.MoveIntroducedTypeParametersInto);
            storage.WriteEnum("ConsolidationEngineOptions", "DependencyMembersConsolidation", EngineOptions.DependencyMembersConsolidation);
            storage.WriteEnum("ConsolidationEngineOptions", "MemberReferencesConsolidation", EngineOptions.MemberReferencesConsolidation);
        }

        /// <summary>
        /// Keys are copied to an array first so each entry gets a fixed index from 0 to count-1.
        /// Entries left from a longer earlier list stay in storage, but LoadData reads only up to
        /// the new count.
        /// </summary>
        private void SaveData(DecoupledStorage storage, Dictionary<string, bool> targetDictionary, string itemsCount, string itemName, string itemEnabled)
        {
            int count = targetDictionary.Count;
            storage.WriteInt32(STR_General, itemsCount, count);
            string[] names = new string[count];
            targetDictionary.Keys.CopyTo(names, 0);
            for (int i = 0; i < count; i++)
            {
                string name = names[i];
                bool enabled = targetDictionary[name];
                string index = i.ToString();
                storage.WriteString(STR_General, itemName + index, name);
                storage.WriteBoolean(STR_General, itemEnabled + index, enabled);
            }
        }
        /// <summary>
        /// Ignores null or empty names and names already present; a new project is enabled, the
        /// list is trimmed to the cap, and only the project list is saved.
        /// </summary>
        internal void AddProjectAndSave(string projectName)
        {
            if (string.IsNullOrEmpty(projectName))
                return;
            if (!this.Projects.ContainsKey(projectName))
            {
                this.Projects.Add(projectName, true);
                CheckMaxSize(this.Projects);
                this.SaveProjects();
            }
                        
        }
        /// <summary>
        /// Checks that the specified dictionary does not contain more than a MaxItemCount items. Additional items are deleted from the beginning.
        /// </summary>
        /// <param name="dic"></param>
        private void CheckMaxSize(Dictionary<string, bool> dic)
        {
            if (dic == null)
                return;
            // Removes the surplus from the first keys in the dictionary's enumeration order.
            // Example: 33 entries lose their first 3 keys, leaving 30.
            if (dic.Count > MAXITEMSCOUNT)            
            {
                string[] keys = new string[dic.Count];
                dic.Keys.CopyTo(keys, 0);
                if (keys == null || keys.Length == 0)
                    return;
                for (int i = 0; i < keys.Length - MAXITEMSCOUNT; i++)
                {
                    dic.Remove(keys[i]);
                }
            }
        }

        /// <summary>
        /// Replaces the project entry with an enabled one under the new name, then adds a key under
        /// newName for each class whose project path equals oldName; the old class keys stay. Class
        /// keys are renamed even when the project itself is not in the list.
        /// </summary>
        internal void ProjectRenamed(string oldName, string newName)
        {
            if (this.Projects.ContainsKey(oldName))
            {
                this.Projects.Remove(oldName);
                this.Projects.Add(newName, true);
                this.SaveProjects();
            }
            // rename projects in classes
            // this structure helps to avoid possible troubles with changing item within a foreach cicle
            List<string> projectPaths = new List<string>();
            List<string> classPaths = new List<string>();
            foreach (string key in this.Classes.Keys)
            {
                string className;
                string currProjectPath;
                this.GetProjectPathAndClassName(key, out currProjectPath, out className);
                if (currProjectPath == oldName)
                {
                    projectPaths.Add(newName);
                    classPaths.Add(className);
                }
            }
            for (int i = 0; i < projectPaths.Count; i++)
            {
                this.AddClass(projectPaths[i], classPaths[i]);
            }
        }
        /// <summary>
        /// The new name comes first here. Renames only when some class key matches the old name,
        /// exactly or as its last segment.
        /// </summary>
        internal void ClassRenamed(string classNewName, string classOldName)
        {
            if (this.HasClass(classOldName))
                this.ExistingClassRenamed(classNewName, classOldName);
        }

        /// <summary>
        /// Either part empty adds nothing; only a new key is added, enabled, trimmed to the cap and
        /// saved.
        /// </summary>
        public void AddClass(string projectPath, string fullName)
        {
            if (string.IsNullOrEmpty(projectPath) || string.IsNullOrEmpty(fullName))
                return;
            string name = projectPath + STR_ProjectAndClassSeparator + fullName;
            if (!this.Classes.ContainsKey(name))
            {
                this.Classes.Add(name, true);
                CheckMaxSize(this.Classes);
                this.SaveClasses();
            }
        }

        /// <summary>
        /// Splits at the first "|": "Refactor_Consolidation|Options.ConsolidationOptions" gives
        /// path "Refactor_Consolidation" and class name "Options.ConsolidationOptions". Without a
        /// separator the whole string is the class name and the path stays empty; null or empty
        /// input leaves both empty.
        /// </summary>
        internal void GetProjectPathAndClassName(string projectAndClassName, out string projectPath, out string className)
        {
            projectPath = string.Empty;
            className = string.Empty;
            if (string.IsNullOrEmpty(projectAndClassName))
                return;
            int separatorIndex = projectAndClassName.IndexOf(STR_ProjectAndClassSeparator);
            if (separatorIndex < 0)
            {
                className = projectAndClassName;
            }
            else
            {
                projectPath = projectAndClassName.Substring(0, separatorIndex);
                className = projectAndClassName.Substring(separatorIndex + STR_ProjectAndClassSeparator.Length);
            }
        }

        /// <summary>
        /// Finds the first class whose name ends with the type access operator plus the old name
        /// and adds a key with that last segment replaced; the old key stays. Example with "." as
        /// operator: "NS.Old" renamed to "New" adds "NS.New" under the same project. A name whose
        /// operator is at index 0 is skipped. The break right after AddClass stops enumerating the
        /// dictionary that AddClass may have changed.
        /// </summary>
        public void ExistingClassRenamed(string name, string classOldName)
        {
            foreach (string key in this.Classes.Keys)
            {
                string className;
                string projectPath;
                this.GetProjectPathAndClassName(key, out projectPath, out className);
                if (className.EndsWith(CodeRush.Language.TypeAccessOperator + classOldName))
                {
                    int index = className.LastIndexOf(CodeRush.Language.TypeAccessOperator);
                    if (index > 0)
                    {
                        string tmpName = className.Substring(0, index) + CodeRush.Language.TypeAccessOperator + name;
                        this.AddClass(projectPath, tmpName);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// True on an exact class-name match or when the old name is the last segment after the
        /// type access operator; the project path is ignored.
        /// </summary>
        internal bool HasClass(string classOldName)
        {
            foreach (string key in this.Classes.Keys)
            {
                string className;
                string projectPath;
                this.GetProjectPathAndClassName(key, out projectPath, out className);
                if (className == classOldName) return true;
                if (className.EndsWith(CodeRush.Language.TypeAccessOperator + classOldName)) return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the line count of every change's range to the stored total; null does nothing and
        /// an empty collection adds 0.
        /// </summary>
        public static void UpdateLinesConsolidated(FileChangeCollection callingSideChanges)
        {
            if (callingSideChanges == null)
                return;
            int consolidatedLinesCount = 0;
            foreach (FileChange item in callingSideChanges)
            {
                consolidatedLinesCount += item.Range.LineCount;
            }
            UpdateLinesConsolidated(consolidatedLinesCount);
        }

        /// <summary>
        /// Reads, adds and writes back the Statistics counter; the using block disposes the storage
        /// on every call.
        /// </summary>
        public static void UpdateLinesConsolidated(int consolidatedLinesCount)
        {
            //consolidated workds and statistics      
            const string sectionName = @"Statistics";
            const string varName = @"ConsolidatedLinesCount";
            string optionsKey = ConsolidationEngine.StorageFullName;
            using (DecoupledStorage optionsStorage = CodeRush.Options.GetStorage(optionsKey))
            {
                int count = optionsStorage.ReadInt32(sectionName, varName);
                count += consolidatedLinesCount;
                optionsStorage.WriteInt32(sectionName, varName, count);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Created on demand when the field is null, so callers never get null.
        /// </summary>
        public Dictionary<string, bool> Projects
        {
            get
            {
                if (this._Projects == null)
                    this._Projects = new Dictionary<string, bool>();
                return this._Projects; 
            }
        }

        /// <summary>
        /// Gets a collection of classes consisting of project name and class full name with preceeding project path
        /// </summary>
        /// <example>Refactor_Consolidation|Options.ConsolidationOptions</example>
        public Dictionary<string, bool> Classes
        {
            get
            {
                if (this._Classes == null)
                    this._Classes = new Dictionary<string, bool>();
                return this._Classes; 
            }
        }

        /// <summary>
        /// Created on first access; the constructor goes through this, so the options object exists
        /// before any load.
        /// </summary>
        public DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.ConsolidationOptions EngineOptions
        {
            get 
            {
                if (this._Options == null)
                    this._Options = new DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.ConsolidationOptions();
                return this._Options; 
            }
        }

        /// <summary>
        /// Returns a new instance with default engine options and empty lists on every access,
        /// never a shared one.
        /// </summary>
        public static ConsolidationOptions Default
        {
            get { return new ConsolidationOptions(); }
        }
        #endregion
    }
}
