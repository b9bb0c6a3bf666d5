using System;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement : ILanguageFormattingElement
	{
		[NonSerialized]
		CodeGenTokens _NewTokens;
		[NonSerialized]
		FormattingElements _ParentFormattingElements;

		/// <summary>The tokens the last code generation of this element wrote (see CodeGen), or null.</summary>
		public CodeGenTokens NewTokens
		{
			get { return _NewTokens; }
			set { _NewTokens = value; }
		}
		/// <summary>The formatting after a token that holds this element (a comment or directive among spaces and line breaks), or null.</summary>
		public FormattingElements ParentFormattingElements
		{
			get { return _ParentFormattingElements; }
			set { _ParentFormattingElements = value; }
		}
	}
}
