/*
 * The handler may supply or replace the parser it receives by reference.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetParserEventHandler(ref ParserBase parser);
}
#pragma warning restore 1591
