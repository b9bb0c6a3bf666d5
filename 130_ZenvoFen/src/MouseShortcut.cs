namespace ZenvoFen
{
	using System;

	/// <summary>
	/// Stores the state of a shortcut defined by mouse actions; used when
	/// transferring the user's setting back to the plugin for registration.
	/// </summary>
	public class MouseShortcut : ICloneable
	{
		/// <summary>
		/// Stores the <see cref="MouseAction"/> value associated with this shortcut
		/// definition. Exposed through the <see cref="MouseAction"/> property.
		/// </summary>
		private MouseAction _MouseAction;

		/// <summary>
		/// A Boolean value indicating if the Ctrl key should be held down while executing this command.
		/// Exposed through the <see cref="CtrlKeyDown"/> property.
		/// </summary>
		private bool _CtrlKeyDown;

		/// <summary>
		/// A Boolean value indicating if the Alt key should be held down while executing this command.
		/// Exposed through the <see cref="AltKeyDown"/> property.
		/// </summary>
		private bool _AltKeyDown;

		/// <summary>
		/// A Boolean value indicating if the Shift key should be held down while executing this command.
		/// Exposed through the <see cref="ShiftKeyDown"/> property.
		/// </summary>
		private bool _ShiftKeyDown;

		/// <summary>
		/// A simple constructor; initializes the instance variable.
		/// </summary>
		public MouseShortcut()
		{
			// A new shortcut means a plain left click with no modifier keys held.
			_MouseAction = MouseAction.LeftClick;
		}

		/// <summary>
		/// Returns the MouseAction as a string representation.
		/// </summary>
		private string MouseActionAsStr()
		{
			switch (_MouseAction)
			{
				case MouseAction.LeftClick:
					return "Left Click";
					
				case MouseAction.MiddleClick:
					return "Middle Click";
					
				case MouseAction.RightClick:
					return "Right Click";
					
				case MouseAction.WheelUp:
					return "Wheel Up";
					
				case MouseAction.WheelDown:
					return "Wheel Down";
					
				case MouseAction.BrowseForward:
					return "Browse Forward";
					
				case MouseAction.BrowseBack:
					return "Browse Back";
			}
			// Reached only for values outside the listed actions; DisplayName then shows just the
			// modifier part.
			return "";
		}

		/// <summary>
		/// Gets a human readable equivalent of the key codes.
		/// </summary>
		public string DisplayName
		{
			get
			{
				// Key code and state 0 ask only for the modifier prefix, to which the action text
				// is appended.
				return DevExpress.CodeRush.Core.CodeRush.Key.GetName(0, 0, _CtrlKeyDown, _ShiftKeyDown, _AltKeyDown) + MouseActionAsStr();
			}
		}

		// Shortcut get/set properties

		#region Properties
		/// <summary>
		/// Gets or sets the _MouseAction value, indicating which MouseAction is defined by this shortcut.
		/// </summary>
		public MouseAction MouseAction
		{
			get { return _MouseAction; }
			set { _MouseAction = value;	}
		}

		/// <summary>
		/// Gets or sets the _ShiftKeyDown value, indicating if the Shift key should be held down while executing this command.
		/// </summary>
		public bool ShiftKeyDown
		{
			set { _ShiftKeyDown = value; }
			get { return _ShiftKeyDown; }
		}

		/// <summary>
		/// Gets or sets the _AltKeyDown value, indicating if the Alt key should be held down while executing this command.
		/// </summary>
		public bool AltKeyDown
		{
			set { _AltKeyDown = value; }
			get { return _AltKeyDown; }
		}

		/// <summary>
		/// Gets or sets the _CtrlKeyDown value, indicating if the CTRL key should be held down while executing this command.
		/// </summary>
		public bool CtrlKeyDown
		{
			set { _CtrlKeyDown = value; }
			get { return _CtrlKeyDown; }
		}
		#endregion

		// Doc comment is inherited.
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Gets a clone of this MouseShortcut.
		/// </summary>
		public MouseShortcut Clone()
		{
			// Copies every field, so the clone compares equal in content but later changes to
			// either object do not affect the other.
			MouseShortcut c = new MouseShortcut();

			c._AltKeyDown = _AltKeyDown;
			c._ShiftKeyDown = _ShiftKeyDown;
			c._CtrlKeyDown = _CtrlKeyDown;

			c._MouseAction = _MouseAction;

			return c;
		}
	}
}
