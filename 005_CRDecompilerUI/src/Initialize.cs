using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Decompiler;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI
{
	[Title("Decompiler")]
	[System.Runtime.InteropServices.Guid("d285578b-c62f-4f01-a283-8a49bc3de01d")]
	public partial class DecompilerToolWindow : DevExpress.CodeRush.PlugInCore.ToolWindowPlugIn
	{
		#region Fields (10) 

		/// <summary>
		/// Category and page name passed to Options.GetStorage. General is the section inside that
		/// storage, and Language and AssemblyPaths are its keys.
		/// </summary>
		private const string STR_ToolWindowsCategory = "Tool Windows";
		private const string STR_DecompilerWindowOptions = "Decompiler";
		private const string STR_General = "General";
		private const string STR_Language = "Language";
		private const string STR_AssemblyPaths = "AssemblyPaths";
		/// <summary>
		/// Set by InitializePlugIn and cleared by FinalizePlugIn, so it is null while the plugin is
		/// not loaded and callers must check it.
		/// </summary>
		public static DecompilerToolWindow Instance;
		private Boolean _IsOpened;
		private IContainer components;
		private DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events;
		private DecompilerUIControl decompilerUIControl;

		#endregion Fields 

		#region Methods (7) 

		// Public Methods (4) 

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			// A second load is only logged, and Instance is still overwritten with the newer
			// plugin.
			if (Instance != null)
			{
				LogBase<DevExpress.CodeRush.Diagnostics.Messages.Log>.SendErrorWithStackTrace("Double loading toolwindow plugin");
			}
			Instance = this;
		}

		public override void FinalizePlugIn()
		{
			// The finally block clears Instance even when base finalization throws, so no
			// reference to an unloaded plugin remains.
			try
			{
				base.FinalizePlugIn();
			}
			finally
			{
				Instance = null;
			}
		}

		public static EnvDTE.Window ShowWindow()
		{
			// The tool window is located by the GUID from this class's Guid attribute, so that
			// attribute must stay unchanged for Show and Hide to find it.
			return DevExpress.CodeRush.Core.CodeRush.ToolWindows.Show(typeof(DecompilerToolWindow).GUID);
		}

		public static EnvDTE.Window HideWindow()
		{
			return DevExpress.CodeRush.Core.CodeRush.ToolWindows.Hide(typeof(DecompilerToolWindow).GUID);
		}

		// Private Methods (3) 

		private DecoupledStorage GetLayoutStorage()
		{
			return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(DecompilerToolWindow.STR_ToolWindowsCategory, DecompilerToolWindow.STR_DecompilerWindowOptions);
        }

		private void LoadSettings()
		{
			// OptionsChanged runs even when restoring is off, so the control always receives the
			// current options on open. When the option is off, neither the language nor the
			// assemblies are restored.
			if (!this.OptionsChanged().RestoreLastLoadedAssemblies)
			{
				return;
			}
			using (var storage = GetLayoutStorage())
			{
				// On first use the defaults apply: C# as the language and an empty path array, so
				// LoadAssemblies gets an empty list rather than null.
				string languageName = storage.ReadString(DecompilerToolWindow.STR_General, DecompilerToolWindow.STR_Language, ParserLanguageID.CSharp.ToString());
				decompilerUIControl.LanguageID = ParserLanguage.FromString(languageName);
				string[] files = storage.ReadStrings(DecompilerToolWindow.STR_General, DecompilerToolWindow.STR_AssemblyPaths, new string[] { });
				decompilerUIControl.LoadAssemblies(files);
			}
		}

		private void SaveSettings()
		{
			// Saving happens whether or not RestoreLastLoadedAssemblies is on, so the last list is
			// kept and is used again once the option is switched back on.
			using (var storage = this.GetLayoutStorage())
			{
				storage.WriteString(DecompilerToolWindow.STR_General, DecompilerToolWindow.STR_Language, decompilerUIControl.LanguageID.ToString());
				// The loaded paths are copied into a list and then into an array, because
				// WriteStrings takes a string array.
				List<string> files = new List<string>(decompilerUIControl.LoadedAssemblies);
				storage.WriteStrings(DecompilerToolWindow.STR_General, DecompilerToolWindow.STR_AssemblyPaths, files.ToArray());
			}
		}
        #endregion Methods 


        public DecompilerOptions OptionsChanged()
        {
            // Reads the current options and pushes them to the control before returning them, so
            // every caller also refreshes the control.
            DecompilerOptions options = OptDecompiler.LoadOptions();
            decompilerUIControl.UpdateOptions(options);
            return options;
        }

        #region Window handling

        /// <summary>
        /// The method which runs when toolwindow activated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DecompilerToolWindow_WindowShow(object sender, EventArgs e)
        {
            OpenDecompiler();
        }

        /// <summary>
        ///  The method which runs when toolwindow deactivated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DecompilerToolWindow_WindowClose(object sender, EventArgs e)
        {
            CloseDecompiler();
        }


        /// <summary>
        /// Close decompiler and store current settings
        /// </summary>
        private void CloseDecompiler()
        {
            if (!_IsOpened)
                return;
            // Settings are saved before StopLoader and Clear, so the written paths and language
            // reflect what the control held at close time.
            SaveSettings();
            decompilerUIControl.StopLoader();
            decompilerUIControl.Clear();
            _IsOpened = false;
        }

        /// <summary>
        /// Open decompiler and restore old settings
        /// </summary>
        private void OpenDecompiler()
        {
            if (_IsOpened)
                return;
            // The loader is started before LoadSettings hands the saved assemblies to the control.
            decompilerUIControl.StartLoader();
            LoadSettings();
            _IsOpened = true;
        }

        /// <summary>
        /// Navigate to element
        /// </summary>
        /// <param name="element">Element</param>
        public void NavigateToElement(IElement element)
        {
            decompilerUIControl.NaviagateToElement(element);
        }

        /// <summary>
        /// TreeList
        /// </summary>
        public DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList TreeList
        {
            get
            {
                return decompilerUIControl.TreeList;
            }
        }

        /// <summary>
        /// Load assemblies
        /// </summary>
        /// <param name="paths">List of assemblies names</param>
        public void LoadAssemblies(IEnumerable<string> paths)
        {
            // A null path list or a missing control is ignored silently instead of throwing.
            if (decompilerUIControl == null || paths == null)
                return;
            decompilerUIControl.LoadAssemblies(paths);
        }
        #endregion
    }

    #region Temporary nodes
    class AssemblyReferenceTreeNode : TreeNode
    {
        public AssemblyReferenceTreeNode(IAssemblyReferenceInfo reference)
        {
            _AssemblyReference = reference;
        }

        protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache)
        {
            cache = null;
            return null;
        }

        public override void Clear()
        {
            base.Clear();
            // After Clear the reference is null, so Name, FullName and Info must not be used on a
            // cleared node; Name and FullName would throw.
            _AssemblyReference = null;
        }

        public override string Name
        {
            get
            {
                return _AssemblyReference.Name;
            }
        }

        public override string FullName
        {
            get
            {
                return this.Name;
            }
        }

        public override int ImageIndex
        {
            get
            {
                return 82;
            }
        }

        public override IEnumerable<TreeNode> Children
        {
            get
            {
                return new List<TreeNode>();
            }
        }

        public override IMetaDataInfo Info
        {
            get
            {
                return _AssemblyReference;
            }
        }

        private IAssemblyReferenceInfo _AssemblyReference;
    }

    /// <summary>
    /// Assembly node whose children are supplied through AddChild rather than built from metadata.
    /// Like the reference node, it yields no element from GetElement.
    /// </summary>
    class AnalyzedAssemblyNode : AssemblyTreeNode, IAnalyzedNode
    {
        public AnalyzedAssemblyNode(AssemblyItem assemblyItem, string assemblyPath)
            : base(assemblyItem, assemblyPath)
        {
            _Children = new List<TreeNode>();
        }

        public void AddChild(TreeNode child)
        {
            if (child == null)
                return;
            // The parent is set before the child is stored, so each added node points back to this
            // assembly node.
            child.SetParent(this);
            _Children.Add(child);
        }

        #region Overrides
        public override int ImageIndex
        {
            get
            {
                return IconHelper.GetIconIndex(this.Info);
            }
        }

        public override string Name
        {
            get
            {
                // Info.Name is cached after the first non-empty read, while a null or empty name
                // is looked up again on each access.
                if (string.IsNullOrEmpty(_Name))
                    _Name = Info.Name;
                return _Name;
            }
        }

        protected override LanguageElement GetElement(ParserLanguageID languageID, InstructionProcessor processor, out ElementsCache cache)
        {
            cache = null;
            return null;
        }

        public override IEnumerable<TreeNode> Children
        {
            get
            {
                // Because this is an iterator, the in-place sort runs each time enumeration
                // starts, not when the property is read, and it reorders the stored list itself.
                _Children.Sort(new TreeNodeComparer());
                foreach (TreeNode node in _Children)
                    yield return node;
            }
        }
        #endregion
        private List<TreeNode> _Children;
        private string _Name;
    }

    /// <summary>
    /// Node shown for an assembly that could not be loaded. Its label is the file name without
    /// extension, so lib\Foo.Bar.dll gives Foo.Bar, and its only child shows the error text.
    /// </summary>
    class FailedAssemblyTreeNode : DetailsTreeNode
    {
        public FailedAssemblyTreeNode(string path, string error)
            : base(System.IO.Path.GetFileNameWithoutExtension(path), 86)
        {
            _Path = path;
            _ErrorNode = new DetailsTreeNode(error, 86);
        }


        /// <summary>
        /// Returns the full path given to the constructor, not the shortened label.
        /// </summary>
        public override string AssemblyPath
        {
            get { return _Path; }
        }

        public override IEnumerable<TreeNode> Children
        {
            get
            {
                yield return _ErrorNode;
            }
        }

        private string _Path;
        private TreeNode _ErrorNode;
    }
    #endregion
}
