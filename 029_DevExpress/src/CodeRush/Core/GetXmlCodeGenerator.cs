/*
 * The handler may supply or replace the XML code generator it receives by reference.
 */
using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	public delegate void GetXmlCodeGeneratorEventHandler(ref XmlCodeGenBase generator);
}
#pragma warning restore 1591
