namespace DevExpress.CodeRush.Core {
	#region BehaviorIcon Enumeration
	/// <summary>
	/// None is zero and is the value of an unset field.
	/// </summary>
	public enum BehaviorIcon { None, Commit, Cancel, Custom, Trigger, NoIcon = None, /* the product's own icon, and the accepting one, as the plug-ins' designers name them */ CRIcon = Custom, Input = Commit, Accept = Commit, /* the key icons of extract property's hint rows: no icon of their own */ Key1 = None, Key2 = None, Key3 = None,
		/* the move members' hint rows: the accepting and cancelling keys, the arrow, the key icon */ ArrowUp = Trigger, Checkmark = Commit, Escape = Cancel, Key = None,
		/* the later linked-identifier engine's (115) hint rows: no icon of their own */ Normal = None,
		/* the parallel refactorings' target picker rows: the accepting and cancelling keys */ KeyEnter = Commit, KeyEsc = Cancel,
		/* create method stub's hint rows: the picker's moving keys, the accepting key */ Action = Trigger, Go = Commit,
		/* replace temp with query's hint rows: the accepting key */ PerformAction = Commit,
		/* the table picker's (011) rows: the mouse's left click accepts, its right click cancels */ LeftClickMouse = Commit, RightClickMouse = Cancel,
		/* create setter method's target picker rows: the moving keys, the accepting and cancelling keys */ UpDownArrowsGray = Trigger, EnterGray = Commit, EscGray = Cancel,
		/* reorder parameters' hint rows: the moving key, the accepting key */ Down = Trigger, Ok = Commit,
		/* encapsulate field's hint rows: rows without an icon, the accepting key */ Blank = None, Enter = Commit,
		/* property to method's hint rows: the moving keys, the cancelling key */ Up = Trigger, Close = Cancel }
	#endregion
}
