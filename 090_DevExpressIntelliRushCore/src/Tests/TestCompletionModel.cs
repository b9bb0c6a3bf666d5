/*
 * Wraps a Completion in a CompletionModel, always passing "CSharp" as the third base constructor
 * argument.
 */
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core.Tests {
    class TestCompletionModel : CompletionModel {
        public TestCompletionModel(object parentViewModel, Completion completion) : base(parentViewModel, completion, "CSharp") { }
    }
}
