/*
 * Lists the kinds a class method can be: a common method, a property or an event.
 */
#region Using Directives

using DevExpress.CodeRush.StructuralParser;

using TelraTro.VariableParametrs;
using TelraTro.CppCompileUnit;
using TelraTro.CppScanner;
using TelraTro.ParsedFileCache;
#endregion

namespace TelraTro.CppParser
{
    #region MethodType enum
	/// <summary>
    /// Тип метода класса
	/// </summary>
	public enum MethodType
	{
		Common,
		Property,
		Event
	} 
    #endregion
}
