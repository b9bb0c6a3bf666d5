using System;
using System.Collections.ObjectModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Menus;

namespace CR_SpellChecker
{
	/// <summary>
	/// A sub-menu of the editor's context menu that a plug-in fills each time the menu shows: started, it asks its
	/// GetEditorContextMenuItems handlers for the items (EventNexus.EditorContextMenuShowing) and puts them, under its
	/// name, at the end of the editor's context menu; choosing one raises that item's ItemClick.
	/// </summary>
	public class EditorContextMenuExtension : IDisposable
	{
		readonly string _Name;
		IMenuPopup _Popup;

		public EditorContextMenuExtension(string name)
		{
			_Name = name;
		}

		public event GetEditorContextMenuItemsEventHandler GetEditorContextMenuItems;

		public void Start()
		{
			EventNexus.EditorContextMenuShowing += EventNexus_EditorContextMenuShowing;
		}

		public void Dispose()
		{
			EventNexus.EditorContextMenuShowing -= EventNexus_EditorContextMenuShowing;
			RemovePopup();
		}

		void RemovePopup()
		{
			if (_Popup == null)
				return;
			_Popup.Delete();
			_Popup = null;
		}

		void EventNexus_EditorContextMenuShowing(EditorContextMenuShowingEventArgs ea)
		{
			RemovePopup();
			if (GetEditorContextMenuItems == null)
				return;
			GetEditorContextMenuItemsEventArgs args = new GetEditorContextMenuItemsEventArgs();
			GetEditorContextMenuItems(this, args);
			if (args.Items.Count == 0)
				return;
			MenuBar editorMenu = CodeRush.Menus.Bars[VsCommonBar.EditorContext];
			if (editorMenu == null)
				return;
			_Popup = editorMenu.AddPopup();
			_Popup.Caption = _Name;
			_Popup.BeginGroup = true;
			foreach (EditorContextMenuItem item in args.Items)
			{
				IMenuButton button = _Popup.AddButton();
				button.Caption = item.Caption;
				button.BeginGroup = item.BeginGroup;
				EditorContextMenuItem clicked = item;
				button.Click += delegate { clicked.OnItemClick(); };
			}
		}
	}

	/// <summary>An entry of an editor context sub-menu: its name, caption and the plug-in's tag.</summary>
	public class EditorContextMenuItem
	{
		public EditorContextMenuItem(string name, string caption)
		{
			Name = name;
			Caption = caption;
		}

		public string Name { get; private set; }
		public string Caption { get; private set; }
		public object Tag { get; set; }
		public bool BeginGroup { get; set; }

		public event EditorContextMenuItemClickEventHandler ItemClick;

		public void OnItemClick()
		{
			if (ItemClick != null)
				ItemClick(this, new EditorContextMenuItemClickEventArgs(this));
		}
	}

	public class EditorContextMenuItemCollection : Collection<EditorContextMenuItem>
	{
	}

	/// <summary>The items a plug-in adds to its sub-menu as the editor's context menu shows.</summary>
	public class GetEditorContextMenuItemsEventArgs : EventArgs
	{
		public GetEditorContextMenuItemsEventArgs()
		{
			Items = new EditorContextMenuItemCollection();
		}

		public EditorContextMenuItemCollection Items { get; private set; }
	}

	public class EditorContextMenuItemClickEventArgs : EventArgs
	{
		public EditorContextMenuItemClickEventArgs(EditorContextMenuItem item)
		{
			Item = item;
		}

		public EditorContextMenuItem Item { get; private set; }
	}
}
