#region Using Directives
using TelraTro.CppCompileUnit;
#endregion

namespace TelraTro.ParsedFileCache
{
    #region DefinedType enum
	/// <summary>
	/// Тип элемента
	/// </summary>
	public enum DefinedType
	{
        /// <summary>
        /// Элемент константы
        /// </summary>
        DefineConst,
        /// <summary>
        /// Элемент макроса
        /// </summary>
        DefineMacro,
        /// <summary>
        /// Элемент определения
        /// </summary>
        DefineBase,
        /// <summary>
        /// Элемента с ошибкой
        /// </summary>
        Error
	}

	#endregion
}
