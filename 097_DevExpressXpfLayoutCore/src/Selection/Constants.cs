/*
 * Declares the shared selection delegates and the enumerations used across the layout core. The
 * delegates cover requesting an item range, reporting a selection change and approving one. The
 * enumerations name element kinds, resize, move and drag operations, notifications, mouse and key
 * events, selection modes and tab header options.
 */
using System;
using System.Windows;
namespace DevExpress.Xpf.Layout.Core.Selection {
	public delegate T[] RequestSelectionRangeHandler<T>(T first, T last);
	public delegate void SelectionChangedHandler<T>(T item, bool selected);
	public delegate bool SelectionChangingHandler<T>(T item, bool selected);
}
namespace DevExpress.Xpf.Layout.Core {
	public enum LayoutItemType {
		Panel, Group, TabPanelGroup, FloatGroup, Document, DocumentPanelGroup, AutoHideContainer, AutoHideGroup, AutoHidePanel, ControlItem, Splitter, CustomizationControl, LayoutTreeView, HiddenItemsList, HiddenItem, TreeItem, FixedItem, TabItem, LayoutSplitter, EmptySpaceItem, Separator, Label
	}
	public enum ResizeType {
		None, Top, Bottom, Left, Right,
	}
	public enum MoveType {
		None, Left, Right, Top, Bottom, InsideGroup
	}
	public enum OperationType {
		Regular, Resizing, Reordering, Floating, ClientDragging, FloatingMoving,
		FloatingResizing, NonClientDragging
	}
	public enum InsertType {
		Before, After
	}
	public enum Notification {
		Updating, Updated, Action,
	}
	/// <summary>
	/// State is a byte flags enum. Normal is zero, meaning no flag is set, and Hot and Pressed are
	/// separate bits, so an element that is both hot and pressed has the value 3.
	/// </summary>
	[Flags]
	public enum State : byte {
		Normal = 0,
		Hot = 1,
		Pressed = 2,
	}
	public enum SelectionMode {
		SingleItem, MultipleItems, ItemRange
	}
	public enum ViewAction {
		Hiding, Hide,
		ShowSelection, HideSelection,
	}
}
namespace DevExpress.Xpf.Layout.Core.Platform {
	public enum MouseEventType {
		MouseDown, MouseUp, MouseMove, MouseLeave, MouseCaptureLost
	}
	public enum KeyEventType {
		KeyDown, KeyUp
	}
	/// <summary>
	/// Each button value is a single distinct bit stored in a long, so several pressed buttons
	/// combine with bitwise OR. For example, Left | Right gives 0x00300000.
	/// </summary>
	[Flags]
	public enum MouseButtons : long {
		None = 0,
		Left = 0x00100000,
		Right = 0x00200000,
		Middle = 0x00400000,
		XButton1 = 0x00800000,
		XButton2 = 0x01000000,
	}
}
namespace DevExpress.Xpf.Layout.Core {
	public enum TabHeaderLayoutType {
		Default, Trim, Scroll, MultiLine
	}
	public enum TabHeaderPinLocation {
		Default, Near, Far
	}
	public enum LayoutElementHitTest {
		None, Bounds, Content, Header, Border, ControlBox
	}
}
