/*
 * Internal tab page identifiers, numbered 0 (Picker) through 5 (Favorites) in declaration order.
 */
namespace CR_ShowColor
{
	internal enum TabPages
	{
		Picker,
		Web,
		Named,
		System,

		Document,
		Favorites
	}

}
