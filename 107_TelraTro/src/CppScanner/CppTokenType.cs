namespace TelraTro.CppEditor
{
	/// <summary>
	/// The token kinds the macro expander tests. DoubleSharp is the charizing '#@' (its argument
	/// becomes a character literal), PoundPound the pasting '##', and Directive the kind of a
	/// backslash that does not join two lines.
	/// </summary>
	public class CppTokenType
	{
		public const int EOF = 0;
		public const int CharacterLiteral = 4;
		public const int StringLiteral = 5;
		public const int Comma = 7;
		public const int LeftParen = 12;
		public const int OpenParen = 12;
		public const int CloseParen = 13;
		public const int Sharp = 146;
		public const int PoundPound = 147;
		public const int DoubleSharp = 148;
		public const int Directive = 214;
	}
}
