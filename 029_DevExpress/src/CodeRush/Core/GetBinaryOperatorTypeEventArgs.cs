/*
 * Declares a callback that sets a result primitive type, by ref, for two primitive operand types.
 */
namespace DevExpress.CodeRush.Core {
	#region GetBinaryOperatorTypeEventHandler Event Arguments
	public delegate void GetBinaryOperatorTypeEventHandler(DevExpress.CodeRush.StructuralParser.PrimitiveType first, DevExpress.CodeRush.StructuralParser.PrimitiveType second, ref DevExpress.CodeRush.StructuralParser.PrimitiveType type);
	#endregion
}
