namespace TelraTro.CppScanner
{
	/// <summary>
	/// The token kinds of the preprocessor's directives (one token: '#' and the directive's name)
	/// and of a backslash that does not join two lines. The region directives are pragmas
	/// (#pragma region, #pragma endregion) to the scanner.
	/// </summary>
	public class TokenId
	{
		public const int EndOfFile = 0;
		public const int If = 149;
		public const int Ifdef = 150;
		public const int Ifndef = 151;
		public const int Elif = 152;
		public const int Else = 153;
		public const int Endif = 154;
		public const int Include = 155;
		public const int Define = 156;
		public const int Undef = 157;
		public const int Line = 158;
		public const int Error = 159;
		public const int Pragma = 160;
		public const int MSRegion = 160;
		public const int MSEndRegion = 160;
		public const int Using = 161;
		public const int MSIncludeAs = 162;
		public const int Backslash = 214;
	}
}
