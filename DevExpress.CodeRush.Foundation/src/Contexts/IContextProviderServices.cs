namespace DevExpress.CodeRush.Foundation.Contexts {
	/// <summary>Evaluates a context expression: names of contexts (bare or in brackets) joined by !, &amp;&amp;, || and parentheses.</summary>
	public interface IContextProviderServices {
		bool EvaluateContextExpression(string expression);
	}
}
