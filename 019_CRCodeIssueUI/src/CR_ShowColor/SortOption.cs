/*
 * Sort orderings: None is zero, so a default value means no sort; Name through Brightness take 1
 * to 5.
 */
namespace CR_ShowColor
{
	public enum SortOption {

		None = 0,

		Name,

		Hue,

		Saturation,

		Lightness,

		Brightness

	}

}
