/*
 * Declares a class with only an empty default constructor and no other members.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro {
    public class MacroDeclaration
	{
		public MacroDeclaration()
		{
		}
	}
}
