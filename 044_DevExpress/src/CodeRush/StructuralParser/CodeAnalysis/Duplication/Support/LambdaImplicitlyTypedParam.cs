using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A lambda parameter written without a type.</summary>
	public interface ILambdaImplicitlyTypedParam : IParameterElement
	{
	}

	/// <summary>A parameter of a lambda written without a type (x => x + 1); its type comes from where the lambda is used.</summary>
	[Serializable]
	public class LambdaImplicitlyTypedParam : Param, ILambdaImplicitlyTypedParam
	{
		public LambdaImplicitlyTypedParam()
		{
		}
		public LambdaImplicitlyTypedParam(string name)
			: base(name)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.LambdaImplicitlyTypedParam; } }
	}
}
