/*
 * Turns a numeric syntax-error code into a readable message for the C++ preprocessor parser. A
 * single override of GetSyntaxErrorText holds the whole table as one switch, with no fields or
 * other state, so each call depends only on its argument. Codes 0 through 186 name a token that
 * was expected. Codes 187 through 200 name a grammar rule that failed to match. Any other code
 * gets a generic message that carries the number.
 */
namespace TelraTro.NewPreprocessor {
	using DevExpress.CodeRush.StructuralParser;
	
/// <summary>
/// Derives from the CodeRush ParserErrorsBase and adds nothing but the message table below, so any
/// other error handling comes from the base class.
/// </summary>
public class CppPreprocessorErrors : ParserErrorsBase {

	/// <summary>
	/// Returns the message for code n by direct lookup, with no exception path. Every branch,
	/// including the default, assigns a non-null string before the return. For example, n = 6 gives
	/// "IDENTIFIER expected" and n = 190 gives "invalid IfGroup".
	/// </summary>
	protected override string GetSyntaxErrorText(int n) {
		// Exactly one branch per call assigns this. The default branch is what guarantees definite
		// assignment, so removing it would stop the method compiling.
		string s;
		switch (n) {
			// Codes 0 to 53 cover end of file, line terminators, the literal kinds, identifiers,
			// and punctuation and operator tokens. Each message is the token name followed by
			// "expected".
			case 0: s = "EOF expected"; break;
			case 1: s = "LINETERMINATOR expected"; break;
			case 2: s = "INTEGERLITERAL expected"; break;
			case 3: s = "FLOATINGPOINTLITERAL expected"; break;
			case 4: s = "CHARACTERLITERAL expected"; break;
			case 5: s = "STRINGLITERAL expected"; break;
			case 6: s = "IDENTIFIER expected"; break;
			case 7: s = "COMMA expected"; break;
			case 8: s = "BRACKETOPEN expected"; break;
			case 9: s = "BRACKETCLOSE expected"; break;
			case 10: s = "CURLYBRACEOPEN expected"; break;
			case 11: s = "CURLYBRACECLOSE expected"; break;
			case 12: s = "PARENOPEN expected"; break;
			case 13: s = "PARENCLOSE expected"; break;
			case 14: s = "DOT expected"; break;
			case 15: s = "SEMICOLON expected"; break;
			case 16: s = "COLON expected"; break;
			case 17: s = "PLUS expected"; break;
			case 18: s = "MINUS expected"; break;
			case 19: s = "ASTERISK expected"; break;
			case 20: s = "SLASH expected"; break;
			case 21: s = "PERCENTSYMBOL expected"; break;
			case 22: s = "BITAND expected"; break;
			case 23: s = "BITOR expected"; break;
			case 24: s = "EXCLAMATIONSYMBOL expected"; break;
			case 25: s = "TILDE expected"; break;
			case 26: s = "XORSYMBOL expected"; break;
			case 27: s = "EQUALSSYMBOL expected"; break;
			case 28: s = "QUESTIONSYMBOL expected"; break;
			case 29: s = "GREATERTHAN expected"; break;
			case 30: s = "LESSTHAN expected"; break;
			case 31: s = "PLUSEQUAL expected"; break;
			case 32: s = "MINUSEQUAL expected"; break;
			case 33: s = "MULEQUAL expected"; break;
			case 34: s = "DIVEQUAL expected"; break;
			case 35: s = "MODEQUAL expected"; break;
			case 36: s = "XOREQUAL expected"; break;
			case 37: s = "ANDEQUAL expected"; break;
			case 38: s = "OREQUAL expected"; break;
			case 39: s = "SHIFTLEFT expected"; break;
			case 40: s = "SHIFTRIGHT expected"; break;
			case 41: s = "SHIFTRIGHTEQUAL expected"; break;
			case 42: s = "SHIFTLEFTEQUAL expected"; break;
			case 43: s = "DOUBLEEQUALS expected"; break;
			// Codes 54 to 145 name keyword and specifier tokens. The message reproduces each token
			// name unchanged, prefixes included.
			case 44: s = "NOTEQUALS expected"; break;
			case 45: s = "LESSOREQUAL expected"; break;
			case 46: s = "GREATEROREQUAL expected"; break;
			case 47: s = "ANDAND expected"; break;
			case 48: s = "OROR expected"; break;
			case 49: s = "POINTMUL expected"; break;
			case 50: s = "ARROWMUL expected"; break;
			case 51: s = "PLUSPLUS expected"; break;
			case 52: s = "MINUSMINUS expected"; break;
			case 53: s = "ARROW expected"; break;
			case 54: s = "ALIGN expected"; break;
			case 55: s = "ENUM expected"; break;
			case 56: s = "MUTABLE expected"; break;
			case 57: s = "STRUCT expected"; break;
			case 58: s = "UNDALIGNOF expected"; break;
			case 59: s = "UNDEXCEPT expected"; break;
			case 60: s = "NAKED expected"; break;
			case 61: s = "ALLOCATE expected"; break;
			case 62: s = "EXPLICIT expected"; break;
			case 63: s = "NAMESPACE expected"; break;
			case 64: s = "UNDASM expected"; break;
			case 65: s = "EXTERN expected"; break;
			case 66: s = "NEW expected"; break;
			case 67: s = "SWITCH expected"; break;
			case 68: s = "UNDASSUME expected"; break;
			case 69: s = "FALSE expected"; break;
			case 70: s = "NOINLINE expected"; break;
			case 71: s = "TEMPLATE expected"; break;
			case 72: s = "AUTO expected"; break;
			case 73: s = "UNDFASTCALL expected"; break;
			case 74: s = "UNDNOOP expected"; break;
			case 75: s = "THIS expected"; break;
			case 76: s = "UNDBASED expected"; break;
			case 77: s = "UNDFINALLY expected"; break;
			case 78: s = "NORETURN expected"; break;
			case 79: s = "THREAD expected"; break;
			case 80: s = "BOOL expected"; break;
			case 81: s = "FLOAT expected"; break;
			case 82: s = "THROW expected"; break;
			case 83: s = "BREAK expected"; break;
			case 84: s = "FOR expected"; break;
			case 85: s = "NOVTABLE expected"; break;
			case 86: s = "TRUE expected"; break;
			case 87: s = "CASE expected"; break;
			case 88: s = "UNDFORCEINLINE expected"; break;
			case 89: s = "OPERATOR expected"; break;
			case 90: s = "UNDTRY expected"; break;
			case 91: s = "CATCH expected"; break;
			case 92: s = "FRIENDS expected"; break;
			case 93: s = "PRIVATE expected"; break;
			case 94: s = "TRY expected"; break;
			case 95: s = "UNDCDECL expected"; break;
			case 96: s = "GOTO expected"; break;
			case 97: s = "PROPERTY expected"; break;
			case 98: s = "TYPEDEF expected"; break;
			case 99: s = "CHAR expected"; break;
			case 100: s = "IFKEYWORD expected"; break;
			case 101: s = "PROTECTED expected"; break;
			case 102: s = "TYPEID expected"; break;
			case 103: s = "CLASS expected"; break;
			case 104: s = "UNDINLINE expected"; break;
			case 105: s = "UNDPTR64 expected"; break;
			case 106: s = "TYPENAME expected"; break;
			case 107: s = "CONST expected"; break;
			case 108: s = "INLINE expected"; break;
			case 109: s = "PUBLIC expected"; break;
			case 110: s = "UNION expected"; break;
			case 111: s = "CONSTCAST expected"; break;
			case 112: s = "REGISTER expected"; break;
			case 113: s = "UNSIGNED expected"; break;
			case 114: s = "CONTINUE expected"; break;
			case 115: s = "REINTERPRETCAST expected"; break;
			case 116: s = "USING expected"; break;
			case 117: s = "UNDDECLSPEC expected"; break;
			case 118: s = "RETURN expected"; break;
			case 119: s = "DEFAULT expected"; break;
			case 120: s = "SELECTANY expected"; break;
			case 121: s = "DELETE expected"; break;
			case 122: s = "INT expected"; break;
			case 123: s = "SHORT expected"; break;
			case 124: s = "VIRTUAL expected"; break;
			case 125: s = "DLLEXPORT expected"; break;
			case 126: s = "UNDINTERFACE expected"; break;
			case 127: s = "SIGNED expected"; break;
			case 128: s = "UNDVIRTINHERIT expected"; break;
			case 129: s = "DLLIMPORT expected"; break;
			case 130: s = "UNDSNGLINHERIT expected"; break;
			case 131: s = "VOID expected"; break;
			case 132: s = "DO expected"; break;
			case 133: s = "UNDLEAVE expected"; break;
			case 134: s = "SIZEOF expected"; break;
			case 135: s = "VOLATILE expected"; break;
			case 136: s = "DOUBLE expected"; break;
			case 137: s = "LONG expected"; break;
			case 138: s = "STATICCAST expected"; break;
			case 139: s = "WHILE expected"; break;
			case 140: s = "DYNAMICCAST expected"; break;
			case 141: s = "UNDMULTINHERIT expected"; break;
			case 142: s = "STATIC expected"; break;
			case 143: s = "ELSE expected"; break;
			case 144: s = "UNDSTDCALL expected"; break;
			case 145: s = "NULLPTR expected"; break;
			case 146: s = "SHARP expected"; break;
			case 147: s = "DOUBLESHARP expected"; break;
			case 148: s = "SHARPAT expected"; break;
			case 149: s = "IFDIRECTIVE expected"; break;
			case 150: s = "IFDEFDIRECTIVE expected"; break;
			case 151: s = "IFNOTDEFDIRECTIVE expected"; break;
			case 152: s = "ELIFDIRECTIVE expected"; break;
			case 153: s = "ELSEDIRECTIVE expected"; break;
			case 154: s = "ENDIFDIRECTIVE expected"; break;
			case 155: s = "INCLUDEDIRECTIVE expected"; break;
			case 156: s = "DEFINEDIRECTIVE expected"; break;
			// The comment tokens share the same numbering as every other token, so a missing
			// comment is reported in the same form as a missing keyword.
			case 157: s = "UNDEFDIRECTIVE expected"; break;
			case 158: s = "LINEDIRECTIVE expected"; break;
			case 159: s = "ERRORDIRECTIVE expected"; break;
			case 160: s = "PRAGMADIRECTIVE expected"; break;
			case 161: s = "USINGDIRECTIVE expected"; break;
			case 162: s = "IMPORTDIRECTIVE expected"; break;
			case 163: s = "IFEXISTS expected"; break;
			case 164: s = "IFNOTEXISTS expected"; break;
			case 165: s = "DEFINEDMACRO expected"; break;
			case 166: s = "NOTHROW expected"; break;
			case 167: s = "SINGLELINECOMMENT expected"; break;
			case 168: s = "MULTILINECOMMENT expected"; break;
			case 169: s = "WCHAR expected"; break;
			case 170: s = "UNDABSTRACT expected"; break;
			case 171: s = "UNDPIN expected"; break;
			case 172: s = "UNDTYPEOF expected"; break;
			case 173: s = "UNDBOX expected"; break;
			case 174: s = "UNDIDENTIFIER expected"; break;
			// The C# escapes make this message a pair of backslashes in double quotes followed by
			// "expected", unlike the bare token names around it.
			case 175: s = "UNDPROPERTY expected"; break;
			// This code has no token name, so its message is literally three question marks
			// followed by "expected".
			case 176: s = "UNDVALUE expected"; break;
			// From here the message changes form. Codes 187 to 200 report that a grammar rule was
			// invalid, naming the rule, instead of naming an expected token; the first is the
			// top-level CppPreprocessor rule.
			case 177: s = "UNDDELEGATE expected"; break;
			case 178: s = "UNDSEALED expected"; break;
			case 179: s = "UNDEVENT expected"; break;
			case 180: s = "UNDTRYCAST expected"; break;
			case 181: s = "UND1ASM expected"; break;
			// Codes 192 and 193 yield identical text, so the message alone cannot show which of
			// the two was produced; only the number tells them apart.
			case 182: s = "SAFECAST expected"; break;
			case 183: s = "OTHERPPTOKEN expected"; break;
			case 184: s = "PREPROCESSORTOKEN expected"; break;
			case 185: s = "\"\\\\\" expected"; break;
			case 186: s = "??? expected"; break;
			case 187: s = "invalid CppPreprocessor"; break;
			case 188: s = "invalid GroupPart"; break;
			case 189: s = "invalid ControlLine"; break;
			case 190: s = "invalid IfGroup"; break;
			case 191: s = "invalid DefineDirectiveRule"; break;
			case 192: s = "invalid IdentifierList"; break;
			case 193: s = "invalid IdentifierList"; break;
			case 194: s = "invalid AssignmentExpression"; break;
			case 195: s = "invalid PrimaryExpression"; break;
			case 196: s = "invalid Literal"; break;
			case 197: s = "invalid AssignmentOperator"; break;
			case 198: s = "invalid UnaryOperator"; break;
			case 199: s = "invalid UnaryExpression"; break;
			case 200: s = "invalid PostfixExpression"; break;
			// Any code outside 0 to 200, including negatives, falls here and has the number
			// appended by string concatenation. For example, n = 201 yields "error 201" and n = -1
			// yields "error -1".
			default: s = "error " + n; break;
		}
		// Single exit point. At this point s always holds a string literal or the concatenated
		// default text, never null.
		return s;
	}
}

}
