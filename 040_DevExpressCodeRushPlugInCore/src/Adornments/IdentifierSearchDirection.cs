/*
 * Names the sides in which an identifier search may proceed.
 */
namespace DevExpress.CodeRush.PlugInCore.Adornments
{
	internal enum IdentifierSearchDirection
	{
		Left,
		Right,
		Both
	}
}
