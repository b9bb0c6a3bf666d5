/*
 * Supplies the code-contract versions of the assertion refactoring. The abstract base fixes the
 * class name "Contract" and the contracts namespace, and it adds environment checks on top of the
 * inherited availability test. The two concrete subclasses differ only in which method they emit
 * (Assert or Assume), their check type, and the text shown to the user. All of these members are
 * overrides, so the inherited assertion refactoring picks them up rather than anything calling
 * them directly.
 */
using DevExpress.CodeRush.StructuralParser;

using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;

namespace Refactor_CreateMethodContract
{
    #region BaseDiagnosticsContract
    public abstract class BaseDiagnosticsContract: AssertionRefactoring
    {
        public BaseDiagnosticsContract(): base() { }
        /// <summary>
        /// Combined with the namespace below and the method name from a subclass, this produces
        /// calls such as Contract.Assert or Contract.Assume.
        /// </summary>
        protected override string AssertionClassName
        {
            get { return "Contract"; }
        }
        protected override string NamespaceReferenceName
        {
            // Joins the parts with the active language's type access operator instead of a
            // hard-coded dot, so the reference fits whichever language is being edited; with "."
            // the result is "System.Diagnostics.Contracts".
            get { return string.Format("System{0}Diagnostics{0}Contracts", CodeRush.Language.TypeAccessOperator); }
        }

        /// <summary>
        /// The checks run in order, and the first failure makes the refactoring unavailable: no
        /// active project, an IDE older than VS2010, a target framework below 4.0, or native
        /// compile options. Only after those pass does it ask the base class. Because &amp;&amp;
        /// short-circuits, the solution-wide search for the Contract type runs only when the base
        /// check also succeeds.
        /// </summary>
        protected override bool IsAvailable(RefactoringContext context)
        {
            ProjectElement project = CodeRush.Source.ActiveProject;
            if (project == null)
                return false;
            if (CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2010))
                return false;
            if (project.TargetFramework < FrameworkVersion.Framework4_0)
                return false;
            if (project.HasNativeCompileOptions)
                return false;
            return (base.IsAvailable(context) && CodeRush.Source.FindType("System.Diagnostics.Contracts.Contract") != null);
        }
    }
    #endregion BaseDiagnosticsContract

    /// <summary>
    /// Emits Contract.Assert and reports itself as a ContractAssert check.
    /// </summary>
    public class ContractAssertRefactoring : BaseDiagnosticsContract
    {
        public ContractAssertRefactoring(): base() { }
        protected override string AssertionMethodName
        {
            get { return "Assert"; }
        }
        protected override CheckType AssertionType
        {
            get { return CheckType.ContractAssert; }
        }
        public override string Name
        {
            get { return "Assert Contract"; }
        }
        public override string Caption
        {
            get { return "Assert Contract"; }
        }
        public override string Description
        {
            get { return "Checks for a condition; if the condition is false, follows the escalation policy set by the analyzer and displays the specified message."; }
        }
    }

    /// <summary>
    /// Emits Contract.Assume; it is otherwise identical to the Assert variant except for its check
    /// type and user-facing text.
    /// </summary>
    public class ContractAssumeRefactoring : BaseDiagnosticsContract
    {
        public ContractAssumeRefactoring(): base() { }
        protected override string AssertionMethodName
        {
            get { return "Assume"; }
        }
        protected override CheckType AssertionType
        {
            get { return CheckType.ContractAssume; }
        }
        public override string Name
        {
            get { return "Assume Contract"; }
        }

        public override string Caption
        {
            get { return "Assume Contract"; }
        }

        public override string Description
        {
            get { return "Instructs code analysis tools to assume that a condition is true, even if it cannot be statically proven to always be true, and displays a message if the assumption fails."; }
        }
    }
}
