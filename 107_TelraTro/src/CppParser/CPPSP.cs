namespace TelraTro.CppParser
{
	/// <summary>
	/// The names some productions give the token kinds (the numbers are the grammar's: see
	/// CppParserErrors for each kind's name). The Regular* and Dynamic* names are the second
	/// spellings of an operator the productions accept in the same place: '!' beside '~' (a
	/// finalizer's name), gcnew beside new, '.*' and '-&gt;*' beside '.' and '-&gt;', and the '*'
	/// of a pointer to member.
	/// </summary>
	public class CPPSP
	{
		public const int IDENTIFIER = 6;
		public const int Comma = 7;
		public const int LeftBRACKET = 8;
		public const int RightBRACKET = 9;
		public const int LeftPAREN = 12;
		public const int RightPAREN = 13;
		public const int Dot = 14;
		public const int COLON = 16;
		public const int PLUS = 17;
		public const int MINUS = 18;
		public const int STAR = 19;
		public const int DynamicSTAR = 19;
		public const int SLASH = 20;
		public const int PERCENT = 21;
		public const int AND = 22;
		public const int OR = 23;
		public const int NOT = 24;
		public const int RegularTILDE = 24;
		public const int TILDE = 25;
		public const int XOR = 26;
		public const int ASSIGN = 27;
		public const int GreaterThan = 29;
		public const int LessThan = 30;
		public const int PlusASSIGN = 31;
		public const int MinusASSIGN = 32;
		public const int StarASSIGN = 33;
		public const int SlashASSIGN = 34;
		public const int PercentASSIGN = 35;
		public const int XORASSIGN = 36;
		public const int ANDASSIGN = 37;
		public const int ORASSIGN = 38;
		public const int LeftShift = 39;
		public const int RightShift = 40;
		public const int RightShiftASSIGN = 41;
		public const int LeftShiftASSIGN = 42;
		public const int EQ = 43;
		public const int NEQ = 44;
		public const int LessThanEqualTo = 45;
		public const int GreaterThanEqualTo = 46;
		public const int LogicalAND = 47;
		public const int LogicalOR = 48;
		public const int RegularDOT = 49;
		public const int RegularARROW = 50;
		public const int Increment = 51;
		public const int Decrement = 52;
		public const int Arrow = 53;
		public const int ALLOCATE = 61;
		public const int NEW = 66;
		public const int TEMPLATE = 71;
		public const int This = 75;
		public const int OPERATOR = 89;
		public const int TYPEID = 102;
		public const int ClassPostfixExpression = 106;
		public const int CONST_CAST = 111;
		public const int REINTERPRET_CAST = 115;
		public const int STATIC_CAST = 138;
		public const int DYNAMIC_CAST = 140;
		public const int COLONCOLON = 170;
		public const int RegularNEW = 175;
		public const int TYPEIDEXT = 191;
		public const int OwnIdentifier = 193;
		public const int TryCast = 199;
		public const int FailSafeCast = 201;
	}
}
