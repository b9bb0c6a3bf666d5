/*
 * Starts Visual Studio wizards through the DTE automation object. InitializeService reads the C#
 * and Visual Basic template directories from the solution and falls back to empty strings when a
 * language cannot be queried; FinalizeService clears them again. The many launch overloads funnel
 * into four core methods, two for add-item wizards and two for new-project wizards. Each core
 * method fills a seven-slot object array whose first slot is the wizard kind GUID and hands it to
 * LaunchWizard. Overloads that take custom parameters copy the given .vsz into a temporary file
 * with extra "Param=" lines and delete that file afterwards; the others pass the .vsz unchanged.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Wizards;
using EnvDTE;
using EnvDTE80;
using Reflection = System.Reflection;

namespace DevExpress.CodeRush.Core
{
    public sealed class WizardsServices : Service
    {
        const string _FormDesignerVSZ      = "CR.FormDesignerItemWizard.vsz";
        const string _OptionsPageVSZ       = "CR.OptionsPageItemWizard.vsz";
        const string _PullDownVSZ          = "CR.PullDownDesignerItemWizard.vsz";
        const string _StandardVSZ          = "CR.StandardPlugInItemWizard.vsz";
        const string _ToolWindowVSZ        = "CR.ToolWindowItemWizard.vsz";
        const string _ProjectVSZ           = "CR.CodeRushProjectWizard.vsz";
        const string PROGID_CodeRushProjectWizard  = "DevExpress.CodeRush.Wizards.CodeRushProjectWizard";
        const string _WizardsAssembly80    = "DevExpress.ZenmeRix.Wizards80";
        const string _NewProjectWizardKind = "{0F90E1D0-4999-11D1-B6D1-00A0C90F2744}";
        const string _AddItemWizardKind    = "{0F90E1D1-4999-11D1-B6D1-00A0C90F2744}";

        /// <summary>
        /// Directory for C# item templates, filled by InitializeService. LaunchStandardPlugInWizard
        /// combines it with the standard .vsz name, so it must be read after initialization.
        /// </summary>
        string _CSharpProjectItemsPath;
        string _CSharpProjectsPath;
        string _BasicProjectItemsPath;
        string _BasicProjectsPath;

        internal WizardsServices() {}

        protected internal override void InitializeService(InitializeCause cause)
        {
            EnvDTE._DTE     dte      = (EnvDTE._DTE)CodeRush.ApplicationObject;
            EnvDTE.Solution solution = dte.Solution;
            try
            {
                // Each language is queried in its own try block, so a failure for C# still lets
                // the Visual Basic paths be read, and the reverse.
                _CSharpProjectItemsPath = ((_Solution)solution).ProjectItemsTemplatePath(WizardConstants.GUIDValues.CSharpProject);
                _CSharpProjectsPath     = ((_Solution)solution).get_TemplatePath(WizardConstants.GUIDValues.CSharpProject);
            }
            catch
            {
                Log.SendWarning("Visual C#.NET is not installed.");
                // Empty paths are kept rather than null. Path.Combine with an empty first part
                // returns just the file name, which then fails the File.Exists check in
                // LaunchAddItemWizard.
                _CSharpProjectItemsPath = String.Empty;
                _CSharpProjectsPath     = String.Empty;
            }
            try
            {
                _BasicProjectItemsPath  = ((_Solution)solution).ProjectItemsTemplatePath(WizardConstants.GUIDValues.VBNetProject);
                _BasicProjectsPath      = ((_Solution)solution).get_TemplatePath(WizardConstants.GUIDValues.VBNetProject);
            }
            catch
            {
                Log.SendWarning("Visual Basic.NET is not installed.");
                _BasicProjectItemsPath  = String.Empty;
                _BasicProjectsPath      = String.Empty;
            }
            Log.SendMsg("WizardsServices initialized.");
        }

        protected internal override void FinalizeService(FinalizeCause cause)
        {
            _CSharpProjectItemsPath = String.Empty;
            _BasicProjectItemsPath  = String.Empty;
            _CSharpProjectsPath     = String.Empty;
            _BasicProjectsPath      = String.Empty;
            Log.SendMsg("WizardsServices is finalized.");
        }

        protected internal override string Name { get { return "Wizards"; } }

        /// <summary>
        /// Launches the CodeRush plug-in wizard.
        /// </summary>
        public void LaunchCodeRushPlugInWizard()
        {
            // From Visual Studio 2005 on, a launcher type is loaded by reflection; older versions
            // get a temporary .vsz built on the fly and run through LaunchWizard.
            if(CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
            {
                // LoadWithPartialName returns null when no matching assembly is found, which is
                // handled just below instead of throwing.
                Reflection.Assembly assemblyWizards = Reflection.Assembly.LoadWithPartialName(_WizardsAssembly80);
                if (assemblyWizards == null)
                {
                    Log.SendError("Could not load wizards assembly.");
                    return;
                }
                Type launcherType = assemblyWizards.GetType("DevExpress.ZenmeRix.Wizards80.NewPlugInLauncher");
                if (launcherType == null)
                {
                    Log.SendError("Could not find 'New Plug-in' launcher.");
                    return;
                }
                INewPlugInLauncher launcher = null;
                try
                {
                    // Both a failing constructor and an InvalidCastException, when the type does
                    // not implement INewPlugInLauncher, end up in this catch.
                    launcher = (INewPlugInLauncher)Activator.CreateInstance(launcherType);
                }
                catch (Exception e)
                {
                    Log.SendException("Exception occurred while attempting to create 'New Plug-in' launcher.", e);
                    return;
                }
                // The call is outside the try, so exceptions from the launcher itself reach the
                // caller.
                launcher.Launch(CodeRush.ApplicationObject);
            }
            else
            {
                //get path to solution
                string path=string.Empty;
                EnvDTE.Solution sol = CodeRush.ApplicationObject.Solution;
                // With no open solution, path stays empty and is passed on as the local directory.
                if(sol.IsOpen)
                    path=Path.GetDirectoryName(sol.FullName);

                //get path to vsz
                string vsz=Path.GetTempFileName();

                //fill vsz
                StringCollection sc=new StringCollection();
                // Builds the .vsz text line by line: a header, the wizard ProgID, then two Param
                // lines written as they stand.
                sc.Add("VSWIZARD 7.0");
                sc.Add("Wizard="+PROGID_CodeRushProjectWizard);
                sc.Add("Param=<unknown language>");
                sc.Add("Param=<unknown project name>");
                CodeRush.File.WriteTextFile(vsz, sc);

                //launch wizard
                object[] customParams = new object[7];
                // Slots follow the layout used by LaunchNewProjectWizard: no project name, the
                // solution folder as local directory, no installation directory, not exclusive, no
                // solution name and not silent.
                customParams[0] = _NewProjectWizardKind;
                customParams[1] = String.Empty;
                customParams[2] = path;
                customParams[3] = String.Empty;
                customParams[4] = false;
                customParams[5] = String.Empty;
                customParams[6] = false;

                try
                {
                    CodeRush.ApplicationObject.LaunchWizard(vsz, ref customParams);
                }
                finally
                {
                    // The finally block removes the temporary .vsz even when LaunchWizard throws.
                    File.Delete(vsz);
                }
            }            
        }
        public void LaunchStandardPlugInWizard(EnvDTE.Project aProject, string aItemLocation, string aItemName)
        {
            // Uses the C# item template directory; if C# was unavailable at initialization, the
            // bare .vsz name is checked against the current directory and the launch fails with
            // FileNotFoundException.
            LaunchAddItemWizard(Path.Combine(_CSharpProjectItemsPath, _StandardVSZ), aProject, aItemLocation, aItemName, true);
        }
        public void LaunchStandardPlugInWizard(EnvDTE.Project aProject, string aItemLocation, string aItemName, object[] aCustomParams)
        {
            LaunchAddItemWizard(Path.Combine(_CSharpProjectItemsPath, _StandardVSZ), aProject, aItemLocation, aItemName, true, aCustomParams);
        }
        /// <summary>
        /// Launches the add item wizard.
        /// </summary>
        /// <param name="aVSZFileName">The fully qualified name of the wizard vsz file.</param>
        /// <param name="aProjectName">The name of the project.</param>
        /// <param name="aProjectItems">The parent ProjectItems.</param>
        /// <param name="aItemLocation">The fully qualified name of the item to add.</param>
        /// <param name="aItemName">The name of the item to add.</param>
        /// <param name="aProjectInstallDirectory">The directory where install the project (for add item wizards must be String.Empty).</param>
        /// <param name="aRunSilent">If true, silently run template wizards that do not have custom parameters.</param>
        /// <param name="aCustomParams">User-defined template parameters matching custom UI elements in the specified customform.</param>
        public void LaunchAddItemWizard(string aVSZFileName, string aProjectName, ProjectItems aProjectItems, string aItemLocation, string aItemName, string aProjectInstallDirectory, bool aRunSilent, object[] aCustomParams)
        {
            // Arguments are checked in this order: null name, empty name, missing file, then null
            // custom parameters, so the first failing check decides the exception type.
            if(aVSZFileName == null)
                throw new ArgumentNullException("aVSZFileName");
            if(aVSZFileName == String.Empty)
                throw new ArgumentException("aVSZFileName cannot be empty.");
            if(!File.Exists(aVSZFileName))
                throw new FileNotFoundException("aVSZFileName not found.", aVSZFileName);
            if(aCustomParams == null)
                throw new ArgumentNullException("aCustomParams");

            // GetTempFileName creates an empty file on disk, which WriteTextFile overwrites below.
            string aTempVSZFileName=Path.GetTempFileName();
            
            StringCollection sc=CodeRush.File.ReadTextFile(aVSZFileName);
            // Each custom value is appended in order as its ToString text. For example, the values
            // "Grid" and 5 add the lines "Param=Grid" and "Param=5" after the original lines of
            // the .vsz. A null element throws NullReferenceException.
            for(int i=0; i<aCustomParams.Length; i++)
            {
                sc.Add("Param="+aCustomParams[i].ToString());
            }
            CodeRush.File.WriteTextFile(aTempVSZFileName, sc);

            object[] customParams = new object[7];
            // Add-item layout: kind GUID, project name, parent ProjectItems, item location, item
            // name, install directory and the run-silent flag.
            customParams[00] = _AddItemWizardKind;
            customParams[01] = aProjectName;
            customParams[02] = aProjectItems;
            customParams[03] = aItemLocation;
            customParams[04] = aItemName;
            customParams[05] = aProjectInstallDirectory;
            customParams[06] = aRunSilent;

            try
            {
                CodeRush.ApplicationObject.LaunchWizard(aTempVSZFileName, ref customParams);
            }
            finally
            {
                File.Delete(aTempVSZFileName);
            }
        }
        /// <summary>
        /// Without custom parameters no temporary copy is needed, so the given .vsz is passed
        /// straight to LaunchWizard and nothing is deleted.
        /// </summary>
        public void LaunchAddItemWizard(string aVSZFileName, string aProjectName, ProjectItems aProjectItems, string aItemLocation, string aItemName, string aProjectInstallDirectory, bool aRunSilent)
        {
            if(aVSZFileName == null)
                throw new ArgumentNullException("aVSZFileName");
            if(aVSZFileName == String.Empty)
                throw new ArgumentException("aVSZFileName cannot be empty.");
            if(!File.Exists(aVSZFileName))
                throw new FileNotFoundException("aVSZFileName not found.", aVSZFileName);


            object[] customParams = new object[7];
            customParams[00] = _AddItemWizardKind;
            customParams[01] = aProjectName;
            customParams[02] = aProjectItems;
            customParams[03] = aItemLocation;
            customParams[04] = aItemName;
            customParams[05] = aProjectInstallDirectory;
            customParams[06] = aRunSilent;

            CodeRush.ApplicationObject.LaunchWizard(aVSZFileName, ref customParams);
        }
        public void LaunchAddItemWizard(string aVSZFileName, EnvDTE.Project aProject, string aItemLocation, string aItemName, string aProjectInstallDirectory, bool aRunSilent, object[] aCustomParams)
        {
            // Checking here turns a null project into ArgumentNullException before aProject.Name
            // is read.
            if(aProject == null)
                throw new ArgumentNullException("aProject");
            LaunchAddItemWizard(aVSZFileName, aProject.Name, aProject.ProjectItems, aItemLocation, aItemName, aProjectInstallDirectory, aRunSilent, aCustomParams);
        }
        public void LaunchAddItemWizard(string aVSZFileName, EnvDTE.Project aProject, string aItemLocation, string aItemName, string aProjectInstallDirectory, bool aRunSilent)
        {
            if(aProject == null)
                throw new ArgumentNullException("aProject");
            LaunchAddItemWizard(aVSZFileName, aProject.Name, aProject.ProjectItems, aItemLocation, aItemName, aProjectInstallDirectory, aRunSilent);
        }
        /// <summary>
        /// This overload and the ones below read aProject.Name directly without a null check, so a
        /// null project throws NullReferenceException. They always pass an empty install directory.
        /// </summary>
        public void LaunchAddItemWizard(string aVSZFileName, EnvDTE.Project aProject, string aItemLocation, string aItemName, bool aRunSilent, object[] aCustomParams)
        {
            LaunchAddItemWizard(aVSZFileName, aProject.Name, aProject.ProjectItems, aItemLocation, aItemName, string.Empty/*No install directory of add item wizards*/, aRunSilent, aCustomParams);
        }
        public void LaunchAddItemWizard(string aVSZFileName, EnvDTE.Project aProject, string aItemLocation, string aItemName, bool aRunSilent)
        {
            LaunchAddItemWizard(aVSZFileName, aProject.Name, aProject.ProjectItems, aItemLocation, aItemName, string.Empty/*No install directory of add item wizards*/, aRunSilent);
        }
        public void LaunchAddItemWizard(string aVSZFileName, EnvDTE.Project aProject, string aItemLocation, bool aRunSilent, object[] aCustomParams)
        {
            // The item name is taken from the location. For example, "C:\Proj\MyPlugIn.cs" yields
            // "MyPlugIn".
            LaunchAddItemWizard(aVSZFileName, aProject.Name, aProject.ProjectItems, aItemLocation, Path.GetFileNameWithoutExtension(aItemLocation)/*ItemName*/, string.Empty/*No install directory of add item wizards*/, aRunSilent, aCustomParams);
        }
        public void LaunchAddItemWizard(string aVSZFileName, EnvDTE.Project aProject, string aItemLocation, bool aRunSilent)
        {
            LaunchAddItemWizard(aVSZFileName, aProject.Name, aProject.ProjectItems, aItemLocation, Path.GetFileNameWithoutExtension(aItemLocation)/*ItemName*/, string.Empty/*No install directory of add item wizards*/, aRunSilent);
        }
        public void LaunchAddItemWizard(string aVSZFileName, EnvDTE.Project aProject, string aItemLocation, object[] aCustomParams)
        {
            // Overloads without a run-silent argument pass false, so the wizard shows its
            // interface.
            LaunchAddItemWizard(aVSZFileName, aProject.Name, aProject.ProjectItems, aItemLocation, Path.GetFileNameWithoutExtension(aItemLocation)/*ItemName*/, string.Empty/*No install directory of add item wizards*/, false, aCustomParams);
        }
        public void LaunchAddItemWizard(string aVSZFileName, EnvDTE.Project aProject, string aItemLocation)
        {
            LaunchAddItemWizard(aVSZFileName, aProject.Name, aProject.ProjectItems, aItemLocation, Path.GetFileNameWithoutExtension(aItemLocation)/*ItemName*/, string.Empty/*No install directory of add item wizards*/, false);
        }

        /// <summary>
        /// Launches the New Project wizard.
        /// </summary>
        /// <param name="vszFileName">The fully qualified name of the wizard vsz file.</param>
        /// <param name="projectName">The name of the project.</param>
        /// <param name="localDirectory">The directory where to create the project.</param>
        /// <param name="installationDirectory">Destination directory for new project (overrides localDirectory).</param>
        /// <param name="exclusive">If true, this project is a solution folder; false otherwise.</param>
        /// <param name="solutionName">If (exclusive==true), name of solution to create; ignored otherwise.</param>
        /// <param name="runSilent">If true, silently run template wizards that do not have custom parameters.</param>
        /// <param name="customParams">User-defined template parameters matching custom UI elements in the specified customform.</param>
        public void LaunchNewProjectWizard(string vszFileName, string projectName, string localDirectory, string installationDirectory, bool exclusive, string solutionName, bool runSilent, object[] customParams)
        {
            // There is no separate empty-string check here; File.Exists returns false for an empty
            // name, so that case ends in FileNotFoundException instead.
            if (vszFileName == null)
                throw new ArgumentNullException("vszFileName");
            if (!File.Exists(vszFileName))
                throw new FileNotFoundException("File not found", vszFileName);
            if (customParams == null)
                throw new ArgumentNullException("customParams");

            string customFile = Path.GetTempFileName();

            StringCollection sc = CodeRush.File.ReadTextFile(vszFileName);
            for (int i = 0; i < customParams.Length; i++)
                sc.Add("Param=" + customParams[i].ToString());
            CodeRush.File.WriteTextFile(customFile, sc);

            // New-project layout: kind GUID, project name, local directory, installation
            // directory, exclusive flag, solution name and run-silent flag.
            object[] _params = new object[7];
            _params[00] = _NewProjectWizardKind;
            _params[01] = projectName;
            _params[02] = localDirectory;
            _params[03] = installationDirectory;
            _params[04] = exclusive;
            _params[05] = solutionName;
            _params[06] = runSilent;

            try
            {
                CodeRush.ApplicationObject.LaunchWizard(customFile, ref _params);
            }
            finally
            {
                File.Delete(customFile);
            }
        }

        /// <summary>
        /// As with the add-item overload without parameters, the original .vsz is launched directly
        /// and no temporary file is made.
        /// </summary>
        public void LaunchNewProjectWizard(string vszFileName, string projectName, string localDirectory, string installationDirectory, bool exclusive, string solutionName, bool runSilent)
        {
            if (vszFileName == null)
                throw new ArgumentNullException("vszFileName");           
            if (!File.Exists(vszFileName))
                throw new FileNotFoundException("File not found", vszFileName);
            object[] _params = new object[7];
            _params[00] = _NewProjectWizardKind;
            _params[01] = projectName;
            _params[02] = localDirectory;
            _params[03] = installationDirectory;
            _params[04] = exclusive;
            _params[05] = solutionName;
            _params[06] = runSilent;

            CodeRush.ApplicationObject.LaunchWizard(vszFileName, ref _params);
        }
    }
}
