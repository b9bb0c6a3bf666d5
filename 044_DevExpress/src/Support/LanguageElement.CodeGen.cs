using System;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		[NonSerialized]
		CodeGenTokens _NewTokens;

		/// <summary>The tokens the last code generation of this element wrote (see CodeGen), or null.</summary>
		public CodeGenTokens NewTokens
		{
			get { return _NewTokens; }
			set { _NewTokens = value; }
		}
	}
}
