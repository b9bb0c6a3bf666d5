#region Using Directives

using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppCompileUnit;
using TelraTro.ParsedFileCache;
#endregion

namespace TelraTro.ParsedFileCache
{
	#region DependsSymbolType enum
	/// <summary>
	/// Тип элемента зависимости обработки <code>#if/#endif конструкции</code>.
	/// </summary>
	public enum DependsSymbolType
	{
        /// <summary>
        /// Элемент константы
        /// </summary>
		DependsConst,
        /// <summary>
        /// Элемент макроса
        /// </summary>
		DependsMacro,
        /// <summary>
        /// Элемент определения
        /// </summary>
		DependsDefined, 
        /// <summary>
        /// Элемента с ошибкой
        /// </summary>
        Error
	}
	#endregion    
}
