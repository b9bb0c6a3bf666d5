/*
 * A popup is both a menu control and a container of controls, and exposes a MenuBar through Bar.
 */
using System.Collections;
using System.ComponentModel;
namespace DevExpress.CodeRush.Menus {
	public interface IMenuPopup : IMenuControl, IMenuContainer, IEnumerable {
		MenuBar	Bar {get;}
		[EditorBrowsable(EditorBrowsableState.Never)]
		OLEMenuGroup OLEMenuGroup {get; set;}
	}
}
