using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The first parameter of an extension method (this T value); marks its method as an extension method.</summary>
	[Serializable]
	class LiteExtensionMethodParam : LiteParameterElement, IExtensionMethodParam
	{
		public LiteExtensionMethodParam()
		{
		}
		public LiteExtensionMethodParam(string name, LiteTypeReferenceExpression type)
			: base(name, type)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteExtensionMethodParam result = new LiteExtensionMethodParam();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ExtensionMethodParam; } }
	}

	/// <summary>A lambda parameter written without a type (x => ...); its type comes from the lambda's target.</summary>
	[Serializable]
	class LiteLambdaImplicitlyTypedParam : LiteParameterElement
	{
		public LiteLambdaImplicitlyTypedParam()
		{
		}
		public LiteLambdaImplicitlyTypedParam(string name)
			: base(name, null)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteLambdaImplicitlyTypedParam result = new LiteLambdaImplicitlyTypedParam();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.LambdaImplicitlyTypedParam; } }
	}
}
