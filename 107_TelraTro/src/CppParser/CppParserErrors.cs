/*
 * Turns the numeric syntax-error codes of the C++ parser into message text by overriding
 * GetSyntaxErrorText from ParserErrorsBase. The class holds no state, so the text depends only on
 * n. Codes 0 through 231 each name one expected token, in the form of the token name followed by
 * "expected". Code 232 is a token message that names no token. Codes 233 through 364 name the
 * grammar rule where parsing failed, in one of two shapes: "this symbol not expected in" a rule,
 * or "invalid" a rule. Any other value falls through to a generic message that carries the number.
 */
namespace TelraTro.CppParser
{
    using DevExpress.CodeRush.StructuralParser;

    /// <summary>
    /// Adds only the message table; everything else is inherited from ParserErrorsBase.
    /// </summary>
    public class CppParserErrors : ParserErrorsBase
    {
        /// <summary>
        /// A constant-string switch over n, so only the default branch builds a new string. The
        /// text is tied to n alone, so these numbers must match the codes the parser passes in.
        /// Example: n = 6 gives "IDENTIFIER expected", n = 233 gives "this symbol not expected in
        /// Parser", and n = 365 gives "error 365".
        /// </summary>
        protected override string GetSyntaxErrorText(int n)
        {
            switch (n)
            {
                // Codes 0 to 53 cover end of input, line ends, the literal kinds, identifiers, and
                // punctuation and operator tokens. Each message is the token name as it stands
                // with "expected" appended.
                case 0:
                    return "EOF expected";
                case 1:
                    return "LINETERMINATOR expected";
                case 2:
                    return "INTEGERLITERAL expected";
                case 3:
                    return "FLOATINGPOINTLITERAL expected";
                case 4:
                    return "CHARACTERLITERAL expected";
                // Each literal kind has its own code, so a missing literal reports the exact kind
                // the parser wanted, such as CHARACTERLITERAL.
                case 5:
                    return "STRINGLITERAL expected";
                case 6:
                    return "IDENTIFIER expected";
                case 7:
                    return "COMMA expected";
                case 8:
                    return "BRACKETOPEN expected";
                case 9:
                    return "BRACKETCLOSE expected";
                case 10:
                    return "CURLYBRACEOPEN expected";
                case 11:
                    return "CURLYBRACECLOSE expected";
                // Compound assignment operators start at code 31 and run through 38. The shift
                // forms follow at 39 to 42.
                case 12:
                    return "PARENOPEN expected";
                case 13:
                    return "PARENCLOSE expected";
                case 14:
                    return "DOT expected";
                case 15:
                    return "SEMICOLON expected";
                case 16:
                    return "COLON expected";
                case 17:
                    return "PLUS expected";
                case 18:
                    return "MINUS expected";
                case 19:
                    return "ASTERISK expected";
                case 20:
                    return "SLASH expected";
                case 21:
                    return "PERCENTSYMBOL expected";
                case 22:
                    return "BITAND expected";
                case 23:
                    return "BITOR expected";
                case 24:
                    return "EXCLAMATIONSYMBOL expected";
                case 25:
                    return "TILDE expected";
                case 26:
                    return "XORSYMBOL expected";
                case 27:
                    return "EQUALSSYMBOL expected";
                case 28:
                    return "QUESTIONSYMBOL expected";
                case 29:
                    return "GREATERTHAN expected";
                case 30:
                    return "LESSTHAN expected";
                case 31:
                    return "PLUSEQUAL expected";
                case 32:
                    return "MINUSEQUAL expected";
                case 33:
                    return "MULEQUAL expected";
                case 34:
                    return "DIVEQUAL expected";
                case 35:
                    return "MODEQUAL expected";
                case 36:
                    return "XOREQUAL expected";
                case 37:
                    return "ANDEQUAL expected";
                case 38:
                    return "OREQUAL expected";
                case 39:
                    return "SHIFTLEFT expected";
                case 40:
                    return "SHIFTRIGHT expected";
                case 41:
                    return "SHIFTRIGHTEQUAL expected";
                case 42:
                    return "SHIFTLEFTEQUAL expected";
                // Comparison and logical operators come next, at codes 43 to 48, followed by
                // member-pointer and increment tokens up to 53.
                case 43:
                    return "DOUBLEEQUALS expected";
                case 44:
                    return "NOTEQUALS expected";
                case 45:
                    return "LESSOREQUAL expected";
                case 46:
                    return "GREATEROREQUAL expected";
                case 47:
                    return "ANDAND expected";
                case 48:
                    return "OROR expected";
                case 49:
                    return "POINTMUL expected";
                case 50:
                    return "ARROWMUL expected";
                case 51:
                    return "PLUSPLUS expected";
                case 52:
                    return "MINUSMINUS expected";
                case 53:
                    return "ARROW expected";
                // From code 54 the token names are keywords and modifiers. They are neither
                // grouped nor sorted, so find a code by its case label rather than by searching
                // for a name.
                case 54:
                    return "ALIGN expected";
                case 55:
                    return "ENUM expected";
                case 56:
                    return "MUTABLE expected";
                case 57:
                    return "STRUCT expected";
                case 58:
                    return "UNDALIGNOF expected";
                case 59:
                    return "UNDEXCEPT expected";
                case 60:
                    return "NAKED expected";
                case 61:
                    return "ALLOCATE expected";
                case 62:
                    return "EXPLICIT expected";
                case 63:
                    return "NAMESPACE expected";
                case 64:
                    return "UNDASM expected";
                case 65:
                    return "EXTERN expected";
                case 66:
                    return "NEW expected";
                case 67:
                    return "SWITCH expected";
                case 68:
                    return "UNDASSUME expected";
                case 69:
                    return "FALSE expected";
                case 70:
                    return "NOINLINE expected";
                case 71:
                    return "TEMPLATE expected";
                case 72:
                    return "AUTO expected";
                // Names are kept exactly as the token set spells them, including prefixes such as
                // UND and UND1. Nothing is expanded in the text.
                case 73:
                    return "UNDFASTCALL expected";
                case 74:
                    return "UNDNOOP expected";
                case 75:
                    return "THIS expected";
                case 76:
                    return "UNDBASED expected";
                case 77:
                    return "UNDFINALLY expected";
                case 78:
                    return "NORETURN expected";
                case 79:
                    return "THREAD expected";
                case 80:
                    return "BOOL expected";
                case 81:
                    return "FLOAT expected";
                case 82:
                    return "THROW expected";
                case 83:
                    return "BREAK expected";
                case 84:
                    return "FOR expected";
                case 85:
                    return "NOVTABLE expected";
                case 86:
                    return "TRUE expected";
                case 87:
                    return "CASE expected";
                case 88:
                    return "UNDFORCEINLINE expected";
                case 89:
                    return "OPERATOR expected";
                case 90:
                    return "UNDTRY expected";
                case 91:
                    return "CATCH expected";
                case 92:
                    return "FRIENDS expected";
                case 93:
                    return "PRIVATE expected";
                case 94:
                    return "TRY expected";
                case 95:
                    return "UNDCDECL expected";
                case 96:
                    return "GOTO expected";
                case 97:
                    return "PROPERTY expected";
                case 98:
                    return "TYPEDEF expected";
                case 99:
                    return "CHAR expected";
                // IFKEYWORD here is a different code from the IFDIRECTIVE code at 149, so the two
                // can be told apart in messages.
                case 100:
                    return "IFKEYWORD expected";
                case 101:
                    return "PROTECTED expected";
                case 102:
                    return "TYPEID expected";
                case 103:
                    return "CLASS expected";
                case 104:
                    return "UNDINLINE expected";
                case 105:
                    return "UNDPTR64 expected";
                case 106:
                    return "TYPENAME expected";
                case 107:
                    return "CONST expected";
                case 108:
                    return "INLINE expected";
                case 109:
                    return "PUBLIC expected";
                case 110:
                    return "UNION expected";
                case 111:
                    return "CONSTCAST expected";
                case 112:
                    return "REGISTER expected";
                case 113:
                    return "UNSIGNED expected";
                case 114:
                    return "CONTINUE expected";
                case 115:
                    return "REINTERPRETCAST expected";
                case 116:
                    return "USING expected";
                case 117:
                    return "UNDDECLSPEC expected";
                case 118:
                    return "RETURN expected";
                case 119:
                    return "DEFAULT expected";
                case 120:
                    return "SELECTANY expected";
                case 121:
                    return "DELETE expected";
                case 122:
                    return "INT expected";
                case 123:
                    return "SHORT expected";
                case 124:
                    return "VIRTUAL expected";
                case 125:
                    return "DLLEXPORT expected";
                case 126:
                    return "UNDINTERFACE expected";
                case 127:
                    return "SIGNED expected";
                case 128:
                    return "UNDVIRTINHERIT expected";
                case 129:
                    return "DLLIMPORT expected";
                case 130:
                    return "UNDSNGLINHERIT expected";
                case 131:
                    return "VOID expected";
                case 132:
                    return "DO expected";
                case 133:
                    return "UNDLEAVE expected";
                case 134:
                    return "SIZEOF expected";
                case 135:
                    return "VOLATILE expected";
                case 136:
                    return "DOUBLE expected";
                case 137:
                    return "LONG expected";
                case 138:
                    return "STATICCAST expected";
                case 139:
                    return "WHILE expected";
                case 140:
                    return "DYNAMICCAST expected";
                case 141:
                    return "UNDMULTINHERIT expected";
                case 142:
                    return "STATIC expected";
                case 143:
                    return "ELSE expected";
                case 144:
                    return "UNDSTDCALL expected";
                case 145:
                    return "NULLPTR expected";
                // Codes 146 to 148 are sharp-sign tokens, and codes 149 to 162 are preprocessor
                // directive tokens. These are still phrased as expected tokens rather than as rule
                // errors.
                case 146:
                    return "SHARP expected";
                case 147:
                    return "DOUBLESHARP expected";
                case 148:
                    return "SHARPAT expected";
                case 149:
                    return "IFDIRECTIVE expected";
                case 150:
                    return "IFDEFDIRECTIVE expected";
                case 151:
                    return "IFNOTDEFDIRECTIVE expected";
                case 152:
                    return "ELIFDIRECTIVE expected";
                case 153:
                    return "ELSEDIRECTIVE expected";
                case 154:
                    return "ENDIFDIRECTIVE expected";
                case 155:
                    return "INCLUDEDIRECTIVE expected";
                case 156:
                    return "DEFINEDIRECTIVE expected";
                case 157:
                    return "UNDEFDIRECTIVE expected";
                case 158:
                    return "LINEDIRECTIVE expected";
                case 159:
                    return "ERRORDIRECTIVE expected";
                case 160:
                    return "PRAGMADIRECTIVE expected";
                case 161:
                    return "USINGDIRECTIVE expected";
                case 162:
                    return "IMPORTDIRECTIVE expected";
                // Codes 163 to 166 cover existence tests, the defined-macro token and the nothrow
                // token. All keep the same "expected" phrasing.
                case 163:
                    return "IFEXISTS expected";
                case 164:
                    return "IFNOTEXISTS expected";
                case 165:
                    return "DEFINEDMACRO expected";
                case 166:
                    return "NOTHROW expected";
                // Comment tokens have their own codes at 167 and 168, so a missing comment token
                // produces a message like any other token.
                case 167:
                    return "SINGLELINECOMMENT expected";
                case 168:
                    return "MULTILINECOMMENT expected";
                case 169:
                    return "WCHAR expected";
                // DOUBLECOLON and TRIPLEDOT sit among the keyword codes, not with the punctuation
                // codes below 54.
                case 170:
                    return "DOUBLECOLON expected";
                case 171:
                    return "ABSTRACT expected";
                case 172:
                    return "SEALED expected";
                case 173:
                    return "TRIPLEDOT expected";
                case 174:
                    return "EACH expected";
                case 175:
                    return "GCNEW expected";
                case 176:
                    return "FRIEND expected";
                case 177:
                    return "ASM expected";
                case 178:
                    return "INITONLY expected";
                case 179:
                    return "LITERAL expected";
                case 180:
                    return "OVERRIDE expected";
                case 181:
                    return "EVENT expected";
                case 182:
                    return "INTERNAL expected";
                case 183:
                    return "DELEGATE expected";
                case 184:
                    return "GENERIC expected";
                case 185:
                    return "EXPORT expected";
                case 186:
                    return "UNDEXPORT expected";
                case 187:
                    return "UNDGC expected";
                case 188:
                    return "UNDNOGC expected";
                case 189:
                    return "UNDABSTRACT expected";
                case 190:
                    return "UNDPIN expected";
                case 191:
                    return "UNDTYPEOF expected";
                case 192:
                    return "UNDBOX expected";
                case 193:
                    return "UNDIDENTIFIER expected";
                case 194:
                    return "UNDPROPERTY expected";
                case 195:
                    return "UNDVALUE expected";
                case 196:
                    return "UNDDELEGATE expected";
                case 197:
                    return "UNDSEALED expected";
                case 198:
                    return "UNDEVENT expected";
                case 199:
                    return "UNDTRYCAST expected";
                case 200:
                    return "UND1ASM expected";
                case 201:
                    return "SAFECAST expected";
                case 202:
                    return "UND1FASTCALL expected";
                case 203:
                    return "UNDCLRCALL expected";
                case 204:
                    return "UNDTHISCALL expected";
                case 205:
                    return "UNDPASCAL expected";
                case 206:
                    return "UNDFORTRAN expected";
                case 207:
                    return "UNDSYSCALL expected";
                case 208:
                    return "UNDFAR expected";
                case 209:
                    return "UND1FAR expected";
                case 210:
                    return "UNDRAISE expected";
                case 211:
                    return "UND1DECLSPEC expected";
                case 212:
                    return "INT64 expected";
                case 213:
                    return "UNDINT64 expected";
                // Codes 214 and 215 are catch-all preprocessor token kinds, not specific keywords.
                case 214:
                    return "OTHERPPTOKEN expected";
                case 215:
                    return "PREPROCESSORTOKEN expected";
                case 216:
                    return "IN expected";
                // Two-word class keys such as VALUECLASS and REFSTRUCT get single codes of their
                // own, from 217 to 222.
                case 217:
                    return "VALUECLASS expected";
                case 218:
                    return "VALUESTRUCT expected";
                case 219:
                    return "REFCLASS expected";
                case 220:
                    return "REFSTRUCT expected";
                case 221:
                    return "INTERFACESTRUCT expected";
                case 222:
                    return "INTERFACECLASS expected";
                case 223:
                    return "WHERE expected";
                case 224:
                    return "TWOPARENS expected";
                // Codes 225 to 230 name attribute target keywords, and 231 is the last named
                // token.
                case 225:
                    return "ASSEMBLY expected";
                case 226:
                    return "CONSTRUCTOR expected";
                case 227:
                    return "FIELD expected";
                case 228:
                    return "METHOD expected";
                case 229:
                    return "PARAMETER expected";
                case 230:
                    return "RETURNVALUE expected";
                case 231:
                    return "INTERFACE expected";
                // The last token code has "???" as its token name, so its message gives no token
                // to look for.
                case 232:
                    return "??? expected";
                // From code 233 the texts name a grammar rule instead of a token. Several
                // neighbouring codes often belong to one rule.
                case 233:
                    return "this symbol not expected in Parser";
                case 234:
                    return "this symbol not expected in TranslationUnit";
                // Same text as code 234. Codes with identical text cannot be told apart from the
                // message alone, only from n.
                case 235:
                    return "this symbol not expected in TranslationUnit";
                case 236:
                    return "this symbol not expected in Declaration";
                case 237:
                    return "this symbol not expected in Declaration";
                // Codes 236 to 246 all concern Declaration and switch between the two message
                // shapes. Every "invalid Declaration" text there is the same string whatever the
                // code.
                case 238:
                    return "invalid Declaration";
                case 239:
                    return "this symbol not expected in Declaration";
                case 240:
                    return "invalid Declaration";
                case 241:
                    return "this symbol not expected in Declaration";
                case 242:
                    return "invalid Declaration";
                case 243:
                    return "this symbol not expected in Declaration";
                case 244:
                    return "invalid Declaration";
                case 245:
                    return "invalid Declaration";
                case 246:
                    return "invalid Declaration";
                // From code 247 the rule errors mostly use the "invalid" shape, one rule after
                // another, each with one or more consecutive codes.
                case 247:
                    return "invalid Literal";
                case 248:
                    return "invalid ClassName";
                case 249:
                    return "invalid Identifier";
                case 250:
                    return "invalid ClassOrNamespaceName";
                case 251:
                    return "invalid PrimaryExpression";
                case 252:
                    return "invalid IdExpression";
                case 253:
                    return "invalid UnqualifiedId";
                case 254:
                    return "invalid UnqualifiedId";
                case 255:
                    return "invalid QualifiedId";
                case 256:
                    return "invalid QualifiedId";
                case 257:
                    return "invalid Operator";
                case 258:
                    return "invalid PostfixExpression";
                // PostfixExpression owns seven codes, 258 to 264, all with the same text. A
                // message alone gives no hint which of the seven was reported.
                case 259:
                    return "invalid PostfixExpression";
                case 260:
                    return "invalid PostfixExpression";
                case 261:
                    return "invalid PostfixExpression";
                case 262:
                    return "invalid PostfixExpression";
                case 263:
                    return "invalid PostfixExpression";
                case 264:
                    return "invalid PostfixExpression";
                case 265:
                    return "invalid SimpleTypeSpecifier";
                case 266:
                    return "invalid SimpleTypeSpecifier";
                case 267:
                    return "invalid MethodCallParam";
                case 268:
                    return "invalid ParamStartSpecifier";
                case 269:
                    return "invalid StorageClassSpecifier";
                // UnaryExpression spans codes 270 to 274, followed by its operator and cast rules
                // at 275 and 276.
                case 270:
                    return "invalid UnaryExpression";
                case 271:
                    return "invalid UnaryExpression";
                case 272:
                    return "invalid UnaryExpression";
                case 273:
                    return "invalid UnaryExpression";
                case 274:
                    return "invalid UnaryExpression";
                case 275:
                    return "invalid UnaryOperator";
                case 276:
                    return "invalid CastExpression";
                case 277:
                    return "this symbol not expected in NewInitializer";
                case 278:
                    return "invalid PtrOperator";
                case 279:
                    return "invalid AssignmentOperator";
                // Codes 280 to 301 belong to statement rules and their parts, such as conditions
                // and for-init statements. Both shapes appear among them.
                case 280:
                    return "this symbol not expected in Statement";
                case 281:
                    return "invalid Statement";
                case 282:
                    return "this symbol not expected in ExpressionStatement";
                case 283:
                    return "this symbol not expected in ExpressionStatement";
                case 284:
                    return "invalid ExpressionStatement";
                case 285:
                    return "invalid LabeledStatement";
                case 286:
                    return "this symbol not expected in CompoundStatement";
                case 287:
                    return "this symbol not expected in CompoundStatement";
                case 288:
                    return "this symbol not expected in CompoundStatement";
                case 289:
                    return "this symbol not expected in SelectionStatement";
                case 290:
                    return "invalid SelectionStatement";
                case 291:
                    return "this symbol not expected in IterationStatement";
                case 292:
                    return "invalid IterationStatement";
                case 293:
                    return "invalid IterationStatement";
                case 294:
                    return "this symbol not expected in JumpStatement";
                case 295:
                    return "invalid JumpStatement";
                case 296:
                    return "invalid MemberVisibilityAccessSpecifier";
                case 297:
                    return "invalid InlineAssemblerStatement";
                case 298:
                    return "invalid TryBlock";
                case 299:
                    return "this symbol not expected in StatementSeq";
                case 300:
                    return "invalid Condition";
                case 301:
                    return "invalid ForInitStatement";
                // BlockDeclaration has three identical codes, 302 to 304. They are followed by
                // calling convention, initializer and function rules.
                case 302:
                    return "invalid BlockDeclaration";
                case 303:
                    return "invalid BlockDeclaration";
                case 304:
                    return "invalid BlockDeclaration";
                case 305:
                    return "invalid CallingConventionSpecifier";
                case 306:
                    return "invalid Initializer";
                case 307:
                    return "invalid FunctionModifier";
                case 308:
                    return "invalid OverrideSpecifier";
                case 309:
                    return "invalid FunctionBody";
                case 310:
                    return "invalid FunctionTryBlock";
                case 311:
                    return "this symbol not expected in LinkageSpecification";
                case 312:
                    return "invalid LinkageSpecification";
                case 313:
                    return "invalid DeclSpecifierPrefix";
                case 314:
                    return "invalid FunctionSpecifier";
                case 315:
                    return "invalid CvQualifier";
                // TypeSpecifierCore spans codes 316 to 321, two of the first shape and four of the
                // second.
                case 316:
                    return "this symbol not expected in TypeSpecifierCore";
                case 317:
                    return "this symbol not expected in TypeSpecifierCore";
                case 318:
                    return "invalid TypeSpecifierCore";
                case 319:
                    return "invalid TypeSpecifierCore";
                case 320:
                    return "invalid TypeSpecifierCore";
                case 321:
                    return "invalid TypeSpecifierCore";
                case 322:
                    return "invalid AbstractSealed";
                case 323:
                    return "invalid TopLevelVisibility";
                case 324:
                    return "this symbol not expected in MemberSpecification";
                case 325:
                    return "invalid MemberSpecification";
                case 326:
                    return "this symbol not expected in MemberSpecification";
                case 327:
                    return "invalid DirectDeclarator";
                // Declarator rules run from 327 to 332, with DirectDeclarator using both message
                // shapes.
                case 328:
                    return "this symbol not expected in DirectDeclarator";
                case 329:
                    return "invalid PtrOperatorCore";
                case 330:
                    return "invalid AbstractDeclaratorCore";
                case 331:
                    return "invalid DirectAbstractDeclarator";
                case 332:
                    return "invalid DirectAbstractDeclarator";
                case 333:
                    return "this symbol not expected in ParameterDeclarationList";
                case 334:
                    return "this symbol not expected in ParameterDeclarationList";
                case 335:
                    return "invalid ParameterDeclaration";
                case 336:
                    return "invalid InitializerClause";
                case 337:
                    return "invalid ClassKey";
                // MemberDeclaration spans codes 338 to 344, seven codes in two shapes. Related
                // member rules follow up to 350.
                case 338:
                    return "this symbol not expected in MemberDeclaration";
                case 339:
                    return "invalid MemberDeclaration";
                case 340:
                    return "invalid MemberDeclaration";
                case 341:
                    return "invalid MemberDeclaration";
                case 342:
                    return "this symbol not expected in MemberDeclaration";
                case 343:
                    return "invalid MemberDeclaration";
                case 344:
                    return "invalid MemberDeclaration";
                case 345:
                    return "invalid VirtualStaticInMemberDeclaration";
                case 346:
                    return "invalid AccessorSpecification";
                case 347:
                    return "invalid MemberDeclarator";
                case 348:
                    return "invalid MemberDeclarator";
                case 349:
                    return "invalid MemberDeclarator";
                case 350:
                    return "invalid AccessSpecifier";
                // Rule names keep their spelling as they stand, including the upper-case prefix in
                // TEMPLATEParameter and TEMPLATEArgument.
                case 351:
                    return "invalid TEMPLATEParameter";
                case 352:
                    return "invalid TypeParameter";
                case 353:
                    return "invalid TEMPLATEArgument";
                case 354:
                    return "invalid GenericParameter";
                case 355:
                    return "invalid ConstraintItem";
                // Exception rules occupy codes 356 to 359.
                case 356:
                    return "invalid Handler";
                case 357:
                    return "invalid FinallyClause";
                case 358:
                    return "invalid ExceptionDeclaration";
                case 359:
                    return "invalid ExceptionSpecificationParam";
                // Attribute-related codes 360 to 364 are the last explicit cases.
                case 360:
                    return "this symbol not expected in AttributeSection";
                case 361:
                    return "this symbol not expected in AttributeSection";
                case 362:
                    return "invalid AttributeTargetSpecifier";
                case 363:
                    return "invalid Attribute";
                case 364:
                    return "invalid AttributeKeywordName";
                // Any n outside 0 to 364, negative values included, gives "error " followed by the
                // decimal value of n. For example, -1 gives "error -1". An unlisted code therefore
                // still yields readable text rather than null or an exception.
                default:
                    return "error " + n;
            }
        }
    }
}
