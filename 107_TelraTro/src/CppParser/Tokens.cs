using TelraTro.CppScanner;

namespace TelraTro.CppParser
{
	/// <summary>
	/// The token kinds of the C++ grammar that are named outside the scanner: the end of the text
	/// and the kinds the scanner reads as keywords.
	/// </summary>
	public class Tokens
	{
		public const int EOF = 0;

		/// <summary>The kinds of the scanner's keywords, each once.</summary>
		public static readonly int[] Keywords = Scanner.GetKeywordKinds();
	}
}
