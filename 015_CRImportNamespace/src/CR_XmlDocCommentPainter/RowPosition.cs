/*
 * Declares four row positions; First is zero and the default.
 */
namespace CR_XmlDocCommentPainter
{
	public enum RowPosition
	{
		First,
		Middle,
		Last,
		Only
	}
}
