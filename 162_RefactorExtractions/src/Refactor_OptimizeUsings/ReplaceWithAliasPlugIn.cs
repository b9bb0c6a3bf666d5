/*
 * Creates the Replace with Alias refactoring provider, sets its texts and flags, and wires its
 * CheckAvailability, PreparePreview and Apply events to the rpReplaceWithAlias_ handlers. It also
 * supplies the lookup that finds an alias declaration by name in the active file.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_OptimizeUsings
{
    public partial class ReplaceWithAliasPlugIn : StandardPlugIn
    {
        private DevExpress.Refactor.Core.RefactoringProvider rpReplaceWithAlias;
        private System.ComponentModel.IContainer components;

        public ReplaceWithAliasPlugIn()
        {
            InitializeComponent();
            // Runs after InitializeComponent, replacing the $-prefixed texts set there with those
            // from UI.ReplaceWithAlias.
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            rpReplaceWithAlias.DisplayName = DevExpress.Refactor.Core.UI.ReplaceWithAlias.Name;
            rpReplaceWithAlias.Description = DevExpress.Refactor.Core.UI.ReplaceWithAlias.Description;
            rpReplaceWithAlias.ActionHintText = DevExpress.Refactor.Core.UI.ReplaceWithAlias.ActionHintText;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            rpReplaceWithAlias = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithAlias)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.rpReplaceWithAlias.ActionHintText = "$Replace with Alias";
            this.rpReplaceWithAlias.AutoActivate = true;
            this.rpReplaceWithAlias.AutoUndo = true;
            this.rpReplaceWithAlias.Description = "$Replaces the type at the caret position with an existing type alias.";
            this.rpReplaceWithAlias.ProviderName = "Replace with Alias";
            this.rpReplaceWithAlias.Register = true;
            this.rpReplaceWithAlias.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpReplaceWithAlias_CheckAvailability);
            this.rpReplaceWithAlias.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpReplaceWithAlias_PreparePreview);
            this.rpReplaceWithAlias.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpReplaceWithAlias_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpReplaceWithAlias)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #region Message Constants
        #endregion
        #region Private Members
        /// <summary>
        /// Returns the first alias namespace reference in the active file whose alias name equals
        /// name. It returns null when name is empty or nothing matches.
        /// </summary>
        private NamespaceReference FindNamespaceReferenceAlias(string name)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(name))
                return null;
            LanguageElement fileNode = CodeRush.Source.ActiveFileNode;
            NodeList namespaceReferences = CodeRush.Refactoring.FindAllNamespaceReferences(fileNode, true);
            foreach (NamespaceReference reference in namespaceReferences)
            {
                // String == is an ordinal, case-sensitive comparison, so an alias that differs
                // only in case does not match.
                if (reference.IsAlias && reference.AliasName == name)
                    return reference;
            }
            return null;
        }
        #endregion
    }
}
