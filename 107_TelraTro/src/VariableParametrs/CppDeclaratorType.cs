#region Using Directives
using System;
#endregion

namespace TelraTro.VariableParametrs
{
    #region CppDeclaratorType enum
	/// <summary>
	/// Type Declarator variable element
	/// </summary>
	public enum CppDeclaratorType
	{
        /// <summary>
        /// Unknown Type
        /// </summary>
		None,
        /// <summary>
        /// Type is Variable 
        /// </summary>
		Variable,
        /// <summary>
        /// Type is Const Variable 
        /// </summary>
        Const,
        /// <summary>
        /// Type is Volatile Variable
        /// </summary>
		Volatile,
        /// <summary>
        /// Type is Const Volatile Variable
        /// </summary>
		ConstVolatile,
        /// <summary>
        /// Type is function 
        /// </summary>
		Method
	}   
    #endregion
}
