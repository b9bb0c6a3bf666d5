/*
 * Sets the providers' visible names and descriptions from the refactoring UI text. The constructor
 * must call InitializeComponent first, because that call creates both providers and sets a
 * Description that LoadUserInterfaceText then replaces.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_Statements {

    public partial class ConvertAssignmentPlugIn : StandardPlugIn {
        public ConvertAssignmentPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        public void LoadUserInterfaceText() {
            this.rpCompressAssignment.DisplayName = DevExpress.Refactor.Core.UI.CompressAssignment.Name;
            this.rpCompressAssignment.Description = DevExpress.Refactor.Core.UI.CompressAssignment.Description;

            this.rpExpandAssignment.DisplayName = DevExpress.Refactor.Core.UI.ExpandAssignment.Name;
            this.rpExpandAssignment.Description = DevExpress.Refactor.Core.UI.ExpandAssignment.Description;
        }
    }
}
