/*
 * Entry point that exposes Decompose Parameter for C# and Visual Basic. Both the availability
 * check and the apply step build a fresh DecomposeParameterRefactoringCore from the context's
 * span, node, solution and cancellation token, so the two calls share no state.
 */
using DevExpress.CodeAnalysis.Refactorings.Actions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Threading.Tasks;
using System.Collections.Immutable;

using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.ChangeManager;
using DevExpress.CodeAnalysis.Annotations.CodeStyle;

namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.DecomposeParameter {
    [ExportCodeRefactoring]
    public sealed class DecomposeParameterRefactoring : RefactoringAction {
        /// <summary>
        /// Passed to the core on apply; it is not used by the availability check.
        /// </summary>
        public ICodeManager CodeManager { get; set; }
        protected override Task<bool> RefactoringIsAvailable(RefactoringContext context) {
            DecomposeParameterRefactoringCore core = new DecomposeParameterRefactoringCore(
                context.TextSpan,
                context.FindNode(),
                context.Solution,
                context.CancellationToken);
            return core.IsAvailable();
        }
        protected override async Task<RefactoringResult> ApplyRefactoring(RefactoringContext context) {
            DecomposeParameterRefactoringCore core = new DecomposeParameterRefactoringCore(
                context.TextSpan,
                context.FindNode(),
                context.Solution,
                context.CancellationToken);
            // A null result from the core means no change, so the original solution is returned
            // untouched.
            return await core.Apply(CodeManager).ConfigureAwait(false) ?? context.Solution;
        }
        public override string Name { get { return "Decompose Parameter"; } }
        public override string Description { get { return "Changes the method signature, replacing a parameter of a high-level type with one or more parameters - one for each of the old parameter's member values referenced by the method."; } }
        /// <summary>
        /// These names match the keys of the DecomposeParameterHelper language map.
        /// </summary>
        public override string[] Languages { get { return new string[] { "C#", "Visual Basic" }; } }
    }
}
