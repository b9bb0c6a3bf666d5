namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		[System.NonSerialized]
		LanguageElementTokens _Tokens;

		/// <summary>
		/// The element's tokens with the formatting after each, as the parser read them; an empty list where the
		/// parser recorded none (an element the code builds, a language whose parser records none).
		/// </summary>
		public LanguageElementTokens Tokens
		{
			get
			{
				if (_Tokens == null)
					_Tokens = new LanguageElementTokens();
				return _Tokens;
			}
			set { _Tokens = value; }
		}
	}
}
