namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Keeps the methods that can stand for a delegate: their parameters fit the delegate's
	/// (under the given conversion mode) and their return type fits its return type. Start is the
	/// place the method is used from, which decides the language rules that apply.
	/// </summary>
	public class MatchDelegateFilter : ElementFilterBase
	{
		readonly ISourceTreeResolver _Resolver;
		readonly IDelegateElement _Delegate;
		readonly IElement _Start;
		readonly TypeConversionMode _Mode;

		public MatchDelegateFilter(ISourceTreeResolver resolver, IDelegateElement delegateElement)
			: this(resolver, delegateElement, null)
		{
		}
		public MatchDelegateFilter(ISourceTreeResolver resolver, IDelegateElement delegateElement, IElement start)
			: this(resolver, delegateElement, start, TypeConversionMode.Default)
		{
		}
		public MatchDelegateFilter(ISourceTreeResolver resolver, IDelegateElement delegateElement, IElement start, TypeConversionMode mode)
		{
			_Resolver = resolver;
			_Delegate = delegateElement;
			_Start = start;
			_Mode = mode;
		}

		public override bool Apply(IElement element)
		{
			IMethodElement method = element as IMethodElement;
			if (method == null || _Delegate == null || _Resolver == null)
				return false;
			return SignatureHelper.DelegateParametersMatch(_Resolver, _Start, method.Parameters, _Delegate.Parameters, _Mode)
				&& SignatureHelper.TypesMatch(_Resolver, _Start, method, _Delegate);
		}
	}
}
