/*
 * Adds a collection of member menu items to language-element arguments. ClearValues empties that
 * collection before the base reset, so a reused instance starts with no items.
 */
namespace DevExpress.CodeRush.Core
{
	public class PopupMemberMenuEventArgs : LanguageElementEventArgs
	{
		MenuItemCollection _MemberItems = new MenuItemCollection();

		public PopupMemberMenuEventArgs()
			: base()
		{ ClearValues(); }

		protected internal override void ClearValues()
		{ _MemberItems.Clear(); base.ClearValues(); }

		public MenuItemCollection MemberItems
		{ get { return _MemberItems; } }
	}
}
