#region Using Directives
#endregion

namespace TelraTro.CppScanner
{
    #region CommentType enum
	/// <summary>
	/// Тип комментария
	/// </summary>
	internal enum CommentType
	{
        /// <summary>
        /// Однострочный комментарий
        /// </summary>
		SingleLine,
        /// <summary>
        /// Многострочный комментарий
        /// </summary>
		MultiLine,
        /// <summary>
        /// Не комментарий
        /// </summary>
		None
	}
    #endregion
}
