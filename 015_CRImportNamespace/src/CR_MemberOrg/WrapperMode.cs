/*
 * Declares three wrapper modes; None is zero and the default.
 */
namespace CR_MemberOrg
{
	public enum WrapperMode
	{
		None,
		Comment,
		Region
	}
}
