namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		[System.NonSerialized]
		LanguageElementTokens _Tokens;

		/// <summary>The element's tokens with the formatting after each, as the parser read them, or null.</summary>
		public LanguageElementTokens Tokens
		{
			get { return _Tokens; }
			set { _Tokens = value; }
		}
	}
}
