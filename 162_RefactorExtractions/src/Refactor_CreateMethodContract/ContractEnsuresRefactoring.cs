/*
 * Generates a Code Contracts postcondition for the method or property accessor at the caret,
 * building on the shared diagnostics-contract base. GetChanges first collects the namespace
 * references. It then asks GetExpansion to turn the type of the active member or accessor into
 * assertion text through ResultToAssertion. When no type is found the expansion is empty and no
 * changes are produced; otherwise the text goes to GetChangesForExpansion.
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
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Refactor_CreateMethodContract {
    public class ContractEnsuresRefactoring : BaseDiagnosticsContract{
        public ContractEnsuresRefactoring()
            : base() {
        }

        protected override string AssertionMethodName {
            get { return "Ensures"; }
        }

        protected override CheckType AssertionType {
            get { return CheckType.ContractEnsures; }
        }

        private string GetExpansion() {
            TypeReferenceExpression typeRef = null;
            if (_ActiveMember != null) {
                typeRef = InfoUtils.GetTypeReference(_ActiveMember);
            }
            // When both a member and an accessor are set, the accessor's type wins because it is
            // assigned second.
            if (_PropertyAccessor != null) {
                typeRef = InfoUtils.GetTypeReference((IHasType)_PropertyAccessor);
            }

            if (typeRef == null)
                return string.Empty;

            string result = ResultToAssertion(typeRef);
            return result;
        }

        /// <summary>
        /// namespaceReferences is assigned before the early return, so the caller receives it even
        /// when the result is null.
        /// </summary>
        protected override FileChangeCollection GetChanges(out List<String> namespaceReferences) {
            namespaceReferences = GetNamespaceReferences();
            string exitAssert = GetExpansion();
            if (string.IsNullOrEmpty(exitAssert))
                return null;

            return GetChangesForExpansion(exitAssert);
        }

        public override string Name {
            get { return "Ensures Contract"; }
        }

        public override string Caption {
            get { return "Ensures Contract"; }
        }

        public override string Description {
            get {
                return @"Specifies a postcondition contract for a provided exit condition and a message to display if the condition is false.";
            }
        }
    }
}
