using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Menus;
using DevExpress.ZenmeRix.MetaData;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CR_DecompilerUI
{
    public class DecompilerPlugIn : StandardPlugIn, IDecompilerEngine
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// InitializeComponent configures this command for CodeRush, Visual Studio and a menu
        /// button, and wires its Execute event to daExecute.
        /// </summary>
        DevExpress.CodeRush.Core.Action decompileAct = new DevExpress.CodeRush.Core.Action();
        public DecompilerPlugIn()
        {
            InitializeComponent();
        }

        #region Disposable Pattern (https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/unmanaged?redirectedfrom=MSDN)
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.decompileAct)).BeginInit();
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.DecompilerPlugIn_OptionsChanged);
            // 
            // decompileAct
            // 
            this.decompileAct.ActionName = "DecompileThis";
            this.decompileAct.CommonMenu = (DevExpress.CodeRush.Menus.VsCommonBar)12;
            this.decompileAct.Description = "Load and decompile selected assemblies.";
            this.decompileAct.ButtonText = "Decompile This";
            this.decompileAct.RegisterInCR = true;
            this.decompileAct.RegisterInVS = true;
            this.decompileAct.RegisterMenuButton = true;
            this.decompileAct.Enabled = true;
            this.decompileAct.ImageIndex = 58;
            this.decompileAct.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.daExecute);
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.decompileAct)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region InitializePlugIn/FinalizePlugIn
        public override void InitializePlugIn()
        {
            // Registration follows base initialization, and FinalizePlugIn mirrors this by
            // unregistering before base finalization.
            base.InitializePlugIn();
            // Register Decompilation Engine
            CodeRush.Interfaces.RegisterDecompilerEngine(this);
        }

        public override void FinalizePlugIn()
        {
            // Unregister Decompilation Engine
            CodeRush.Interfaces.UnregisterDecompilerEngine();
            base.FinalizePlugIn();
        }
        #endregion

        #region CR Raised Events

        /// <summary>
        /// Available is cleared first, so a missing active element or declaration leaves the
        /// content unavailable. It is offered only when the declaration lies in a referenced
        /// assembly.
        /// </summary>
        private void npDecompile_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = false;

            LanguageElement element = ea.CodeActive;
            if (element == null)
                return;

            IElement declaration = element.GetDeclaration();
            if (declaration == null || !declaration.InReferencedAssembly)
                return;

            ea.Available = true;
        }

        #endregion

        #region IDecompilerEngine

        void IDecompilerEngine.NavigateToElement(IElement element)
        {
            // ShowWindow is called before Instance is used, the same order daExecute relies on
            // when Instance is still null.
            DecompilerToolWindow.ShowWindow();
            DecompilerToolWindow.Instance.NavigateToElement(element);
        }

        bool IDecompilerEngine.UseInNavigation
        {
            // Options are loaded from storage on each read, so a stored change takes effect
            // without notifying the engine.
            get { return OptDecompiler.LoadOptions().UseInNavigation; }
        }

        string IDecompilerEngine.ActiveDecompiledNode
        {
            get
            {
                // The path runs from the focused tree-list node to its TreeNode tag to the
                // metadata info, and each missing link yields an empty string rather than null.
                DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode node = DecompilerToolWindow.Instance.TreeList.FocusedNode;
                if (node == null)
                    return string.Empty;
                TreeNode treeNode = node.Tag as TreeNode;
                if (treeNode == null)
                    return string.Empty;
                IMetaDataInfo metaDataInfo = treeNode.Info;
                if (metaDataInfo == null)
                    return string.Empty;
                return metaDataInfo.GetDisplayText((DisplayTextOptions)9);
            }
        }
        #endregion

        private void DecompilerPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            DecompilerToolWindow window = CodeRush.ToolWindows.GetPlugIn(typeof(DecompilerToolWindow)) as DecompilerToolWindow;
            // The tool window may never have been opened, and then there is nothing to refresh.
            if (window == null)
                return;
            window.OptionsChanged();
        }

        private void daExecute(DevExpress.CodeRush.Core.ExecuteEventArgs ea)
        {
            try
            {
                // Copying the selection puts the selected text on the clipboard so the path parser
                // can read it. This replaces whatever the clipboard held before.
                CodeRush.Command.Execute("Edit.Copy");
                var files = GetFilesFromText(Clipboard.GetText());
                if (files == null || !files.Any())
                {
                    return;
                }

                // When no window exists yet, ShowWindow is tried. The second check stops the
                // command if there is still no window.
                if (DecompilerToolWindow.Instance == null)
                {
                    DecompilerToolWindow.ShowWindow();
                }

                if (DecompilerToolWindow.Instance == null)
                {
                    return;
                }

                DecompilerToolWindow.Instance.Show();
                DecompilerToolWindow.Instance.LoadAssemblies(files);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Splits the text on spaces, tabs and line breaks and tests each token against a pattern
        /// for rooted .dll or .exe paths, which start with a drive letter and colon or a backslash.
        /// A match is kept only if the file exists and the same string was not added before, so
        /// first-appearance order is kept. Example: "C:\lib\a.dll foo C:\lib\a.dll" gives three
        /// tokens. foo does not match and the second path is a duplicate, so the list holds one
        /// entry if the file exists and none otherwise.
        /// </summary>
        public static IEnumerable<string> GetFilesFromText(string text)
        {
            Regex regex = new Regex("^(?:[\\w]\\:|\\\\)(\\\\[a-z_\\-\\s0-9\\.]+)+\\.(dll|exe)$", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant);
            var lines = text.Split(new[] { " ", "\t", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            List<string> fileNames = new List<string>();
            foreach (var line in lines)
            {
                var matches = regex.Matches(line);
                if (matches == null)
                {
                    return null;
                }

                foreach (Match match in matches)
                {
                    if (!match.Success)
                    {
                        continue;
                    }

                    string value = match.Value;
                    // Contains compares strings exactly, so two spellings that differ only in
                    // letter case are both kept.
                    if (File.Exists(value) && !fileNames.Contains(value))
                    {
                        fileNames.Add(value);
                    }
                }
            }

            return fileNames;
        }
    }
}
