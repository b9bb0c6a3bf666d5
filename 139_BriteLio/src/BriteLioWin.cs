/*
 * Declares four enumerations of option values: tool window layout, item filter, position and
 * replace kind.
 */
namespace BriteLio
{
	public enum ToolWindowLayout { Portrait, Landscape }

	public enum FilterOption { All, Active, Selected }

	public enum Position { Normal, Top, Left, Bottom, Right }

	public enum ReplaceType { WholeMatch, AttributeValue }
}
