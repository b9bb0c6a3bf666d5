/*
 * Declares a predicate comparing two MethodCallRange values, and an enum of three call object
 * shapes.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.MethodCallReplacement {
	public delegate bool CompareMethodCallsHandler(MethodCallRange firstCall, MethodCallRange secondCall);
	public enum CallObjectType {
		MethodCall,
		MethodCallExpression,
		ObjectCreationExpressions,
	}
}
