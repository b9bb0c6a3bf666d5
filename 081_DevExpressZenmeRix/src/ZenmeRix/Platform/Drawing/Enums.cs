using System;

namespace DevExpress.ZenmeRix.Platform.Drawing {
	public enum LineStyle {
		Solid,
		Dash,
		DashDot,
		DashDotDot,
		Dot
	}

	/// <summary>
	/// Font style flags; the values are those of System.Drawing.FontStyle, which the GDI platform
	/// casts them to.
	/// </summary>
	[Flags]
	public enum FontStyle {
		Regular = 0,
		Normal = Regular,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		Strikeout = 8
	}

	/// <summary>
	/// Which corner of a box a corner mark stands for, and so which way its two arms run from the
	/// corner point. The names of each line are one value: the GDI platform names them by Left,
	/// Up, Right and Down, the WPF platform by the side of its first arm, the adornments by the
	/// corner of the box.
	/// </summary>
	public enum CornerDirection {
		None = -1,
		/// <summary>Upper left corner: the arms run right and down.</summary>
		TopLeft = 0,
		Left = TopLeft,
		LeftBottom = TopLeft,
		/// <summary>Upper right corner: the arms run left and down.</summary>
		TopRight = 1,
		Up = TopRight,
		LeftTop = TopRight,
		/// <summary>Lower right corner: the arms run left and up.</summary>
		BottomRight = 2,
		Right = BottomRight,
		RightBottom = BottomRight,
		/// <summary>Lower left corner: the arms run right and up.</summary>
		BottomLeft = 3,
		Down = BottomLeft,
		RightTop = BottomLeft
	}

	/// <summary>
	/// Mouse cursors; each name is the name of the matching cursor of System.Windows.Forms.Cursors
	/// (and of System.Windows.Input.Cursors where WPF has it), which the platforms look them up by.
	/// Custom is a cursor of the platform's own that has no name here.
	/// </summary>
	public enum Cursor {
		Default,
		Arrow,
		AppStarting,
		Cross,
		Hand,
		Help,
		HSplit,
		IBeam,
		No,
		NoMove2D,
		NoMoveHoriz,
		NoMoveVert,
		PanEast,
		PanNE,
		PanNorth,
		PanNW,
		PanSE,
		PanSouth,
		PanSW,
		PanWest,
		SizeAll,
		SizeNESW,
		SizeNS,
		SizeNWSE,
		SizeWE,
		UpArrow,
		VSplit,
		WaitCursor,
		Custom
	}
}
