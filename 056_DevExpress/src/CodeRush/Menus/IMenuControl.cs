/*
 * Declares the members every menu control shares: copying or moving it to an index or to the end,
 * either within its own bar or onto a given MenuBar, and deleting, executing, resetting or
 * focusing it. Its properties cover the caption, tooltip and description texts, size, visibility,
 * enabled state, help file and context, tag, priority, position and the Command and parent MenuBar
 * it exposes.
 */
using System.ComponentModel;
using EnvDTE;
namespace DevExpress.CodeRush.Menus {
	public interface IMenuControl {
		void			CopyTo(MenuBar bar, int index);
		void			Copy(int index);
		void			CopyToEnd(MenuBar bar);
		void			CopyToEnd();
		void			Delete();
		void			Execute();
		void			MoveTo(MenuBar bar, int index);
		void			MoveTo(int index);
		void			MoveToEnd(MenuBar bar);
		void			MoveToEnd();
		void			Reset();
		void			SetFocus();
		bool			BeginGroup {get; set;}
		bool			BuiltIn {get;}
		string			Caption {get; set;}
		bool			IsAlive	{get;}
		Command			Command {get;}
		string			DescriptionText {get; set;}
		bool			Enabled	{get; set;}
		int				Height {get; set;}
		int				HelpContextID {get; set;}
		string			HelpFile {get; set;}
		int				ID	{get;}
		int				Index	{get;}
		int				SortedIndex	{get; set;}
		bool			IsPriorityDropped {get;}
		/// <summary>
		/// EditorBrowsable Never keeps OLEUsage out of IntelliSense listings; the property can
		/// still be called.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		ControlOLEUsage	OLEUsage {get; set;}
		string			OnAction {get; set;}
		string			Parameter {get; set;}
		MenuBar			Parent {get;}
		int				Priority {get; set;}
		string			Tag	{get; set;}
		string			TooltipText {get; set;}
		ControlType		Type {get;}
		bool			Visible {get; set;}
		int				Width {get; set;}
	}
}
