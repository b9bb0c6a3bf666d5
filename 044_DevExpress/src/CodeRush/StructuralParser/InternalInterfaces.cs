/*
 * Declares three internal contracts: a store of default-value overrides keyed by registered name,
 * a holder of an integer type-assembly cookie, and a cache of activated lambdas keyed by an
 * expression and delegate pair.
 */
namespace DevExpress.CodeRush.StructuralParser {
	interface IHasDependencyPropertyOverrides {
		string GetDefaultValue(string registeredName);
		void RegisterOverride(string registeredName, string defaultValue);
		bool HasOverrides { get; }
	}
	interface IHasTypeAssemblyCookie {
		int TypeAssemblyCookie { get; }
	}
	interface ILambdaActivationCache {
		bool Contains(IAnonymousMethodExpression expression, IDelegateElement delegateElement);
		IAnonymousMethodExpression GetActivatedLambda(IAnonymousMethodExpression expression, IDelegateElement delegateElement);
		void AddActivatedLambda(IAnonymousMethodExpression expression, IDelegateElement delegateElement, IAnonymousMethodExpression lambda);
	}
}
