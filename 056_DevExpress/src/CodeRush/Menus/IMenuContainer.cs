/*
 * Describes an ordered collection of menu controls that can be enumerated, indexed and counted.
 * New controls come from Add or Insert, which take a ControlType, or from the typed Add helpers,
 * which return the matching interface. Controls are looked up with Find, FindByCaption and
 * FindByCommandName, and leave the collection through Remove or RemoveAt.
 */
using System.Collections.Generic;
namespace DevExpress.CodeRush.Menus {
	public interface IMenuContainer : IEnumerable<IMenuControl> {
		IMenuControl	Add(ControlType type);
		IMenuButton		AddButton();
		IMenuComboBox	AddComboBox();
		IMenuControl	AddDropdown();
		IMenuControl	AddEdit();
		IMenuPopup		AddPopup();
		/// <summary>
		/// Find matches on control type, tag or both, and FindByCaption on caption with or without
		/// a type; only some overloads take the recursive flag.
		/// </summary>
		IMenuControl	Find(ControlType type, string tag, bool recursive);
		IMenuControl	Find(ControlType type, string tag);
		IMenuControl	Find(ControlType type, bool recursive);
		IMenuControl	Find(ControlType type);
		IMenuControl	Find(string tag, bool recursive);
		IMenuControl	Find(string tag);
		IMenuControl	FindByCaption(ControlType type, string caption, bool recursive);
		IMenuControl	FindByCaption(ControlType type, string caption);
		IMenuControl	FindByCaption(string caption, bool recursive);
		IMenuControl	FindByCaption(string caption);
		IMenuControl	FindByCommandName(string commandName);
		IMenuControl	Insert(int index, ControlType type);
		void			Remove(IMenuControl control);
		void			RemoveAt(int index);
		int				Count {get;}
		bool			IsEmpty {get;}
		IMenuControl	this[int index] {get;}
	}
}
