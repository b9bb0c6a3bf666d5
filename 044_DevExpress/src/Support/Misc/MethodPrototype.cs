using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A method declared without a body (a C++ prototype, a delegate's Invoke signature).</summary>
	[Serializable]
	public partial class MethodPrototype : Method, IMethodPrototypeElement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.MethodPrototype; } }
		protected override bool HasDelimitedBlockByDefault { get { return false; } }
	}
}
