/*
 * Two-value enum distinguishing a condition's true branch from its false branch.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core {
	internal enum ConditionBranchKind {
		TrueBranch,
		FalseBranch
	}
}
