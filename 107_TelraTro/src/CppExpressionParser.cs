/*
 * Parses C++ expressions and type references from source text for the structural parser. Each
 * parse takes a compile unit from the owning ParserCpp, or creates one for that parser's file name
 * when it has none, then runs a new ParserCpp over the reader with that unit. If the owning parser
 * is missing or is not a ParserCpp, both parse methods return null.
 */
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppCompileUnit;
using TelraTro.CppParser;

namespace TelraTro
{
    public class CppExpressionParser : ExpressionParserBase
    {
        public CppExpressionParser(ParserBase parser) : base(parser)
        {
        }

        private CompileUnit GetCompileUnit()
        {
            if(Parser == null || !(Parser is ParserCpp))
                return null;
            ParserCpp parser = Parser as ParserCpp;
            CompileUnit cu = parser.CompileUnit;
            // A unit built here, on a new manager, is not stored back on the parser, so each later
            // call without a unit builds another one.
            if (cu == null)
            {
                string fileName = parser.FileName;
                CompileUnitManager compileUnitManager = new CompileUnitManager();
                cu = new CompileUnit(compileUnitManager, fileName);
            }
            return cu;
        }

        public override Expression Parse(ISourceReader reader)
        {
            CompileUnit cu = GetCompileUnit();
            if (cu == null)
                return null;
            ParserCpp parser = new ParserCpp();

            Expression result = parser.ParseExpression(cu, reader);

            return result;
        }

	    /// <summary>
	    /// Returns null for every token, so no type-check expression is ever built.
	    /// </summary>
	    protected DevExpress.CodeRush.StructuralParser.TypeCheck CreateTypeCheckOperator(DevExpress.CodeRush.StructuralParser.Expression left, DevExpress.CodeRush.StructuralParser.Token token, DevExpress.CodeRush.StructuralParser.Expression right)
	    {
	        return null;
	    }
	    public override DevExpress.CodeRush.StructuralParser.TypeReferenceExpression ParseTypeReferenceExpression(string expression)
	    {
	        // The string is wrapped in a reader so it goes through the same compile-unit path as
	        // Parse.
	        DevExpress.CodeRush.StructuralParser.ISourceReader reader = new DevExpress.CodeRush.StructuralParser.SourceStringReader(expression);
            CompileUnit cu = GetCompileUnit();
            if (cu == null)
                return null;
            ParserCpp parser = new ParserCpp();
            TypeReferenceExpression result = parser.ParseTypeReferenceExpression(cu, reader);
	        return result;
	    }
    }
}
