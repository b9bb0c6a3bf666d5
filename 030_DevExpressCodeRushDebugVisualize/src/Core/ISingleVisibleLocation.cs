/*
 * Contract for a location identified by an untyped Id object.
 */
namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public interface ISingleVisibleLocation
	{
		object Id { get; }
	}
}
