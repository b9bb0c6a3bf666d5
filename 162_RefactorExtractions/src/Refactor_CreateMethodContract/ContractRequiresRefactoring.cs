/*
 * Supplies the Requires (precondition) variant of the diagnostics contract refactoring. It only
 * sets the contract method name, its check kind and the display strings, and inherits
 * availability, code generation and insertion from BaseDiagnosticsContract.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Refactor_CreateMethodContract {
    public class ContractRequiresRefactoring: BaseDiagnosticsContract{
        public ContractRequiresRefactoring()
            : base() {
        }
        /// <summary>
        /// The method name and CheckType form a pair; the base class uses both, so change them
        /// together.
        /// </summary>
        protected override string AssertionMethodName {
            get { return "Requires"; }
        }
        protected override CheckType AssertionType {
            get { return CheckType.ContractRequires; }
        }

        public override string Name {
            get { return "Requires Contract"; }
        }

        public override string Caption {
            get { return "Requires Contract"; }
        }

        public override string Description {
            get { return "Specifies a precondition contract for the enclosing method or property, and displays a message if the condition for the contract fails."; }
        }
    }
}
