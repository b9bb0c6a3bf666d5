/*
 * Extends IMenuControl with a combo box's list of string items, reached by index through AddItem,
 * RemoveItem, Count and the indexer, plus the selection, the text, the list style and a Change
 * event.
 */
namespace DevExpress.CodeRush.Menus {
	public interface IMenuComboBox : IMenuControl {
		void			AddItem(string text, int index);
		void			AddItem(string text);
		void			Clear();
		void			RemoveItem(int index);
		int				Count {get;}
		int				DropDownLines {get; set;}
		int				DropDownWidth {get; set;}
		int				HeaderCount {get; set;}
		int				SelectedIndex {get; set;}
		ComboStyle		Style {get; set;}
		string			Text {get; set;}
		string			this[int index]	{get; set;}
		event MenuComboBoxEventHandler Change;
	}
}
