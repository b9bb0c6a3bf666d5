using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.CodeRush.PlugInCore
{
	public enum LocationMode
	{
		Define,
		BeforeActiveElement,
		AfterActiveElement
	}

	public enum InsertCode
	{
		BeforeTarget,
		AfterTarget,
		UsePicker,
		// where the extractions put new code: after the caret (the selected code's end, or the caret itself)
		AfterCaret_SelectedCode,
		AfterCaret_Cursor,
		// create method stub's: the picker starts at the top of the start member's block (a nested provider's
		// stub), or below the start member
		AfterBlockStart,
		AfterLowerMember,
		// the extractions' names: before or after the method or member the code comes from, and the
		// place picked by the user (the default of extract method and extract property)
		BeforeSourceMethod = BeforeTarget,
		AfterSourceMethod = AfterTarget,
		BeforeCurrentMember = BeforeTarget,
		AfterCurrentMember = AfterTarget,
		ExtractedFunction = UsePicker,
		CallToExtractedFunction = UsePicker,
		AtCaret = UsePicker,
		// replace temp with query's: the place picked by the user, as extract method's
		ExtractMethod = UsePicker,
		// the markup extractions' names: before or after the target
		Before = BeforeTarget,
		After = AfterTarget
	}

    public enum PickerPosition
    {
        None,
        Before,
        After
    }

	public enum SelectorArrowType
	{
		Direct,
		Bezier,
		// other versions' names: straight arrows along a line, curved ones over it
		Line = Direct,
		Horizontal = Direct,
		Up = Bezier,
		DoubleArrow = Bezier
	}

	public enum IterationMode
	{
		Default,
		ByRequest,
		/// <summary>Moves through every target in the range, coming round at its ends: the default walk.</summary>
		Cyclic_Full = Default,
		/// <summary>The walk that comes round at the range's ends, as the introduce-local picker names it.</summary>
		Wrap = Default,
		/// <summary>No walk into blocks: the picker moves among the members, as for Default (the name the member-placing pickers use).</summary>
		None = Default,
		/// <summary>The walk the plug-in steers, asked element by element through IterateElement: as ByRequest (widen scope's).</summary>
		Custom = ByRequest,
		/// <summary>The walk by request through the elements at every depth: each one the picker's IterateElement accepts is a target.</summary>
		Recursive = ByRequest,
		/// <summary>No walk: the picker stays at the element it starts at (the block location's moves do nothing).</summary>
		Inside = 2
	}

	public enum ControlButton
	{
		Replace,
		PrevCall,
		NextCall,
		Suspend,
		Stop,
		ReplaceAll
	}

	public enum ButtonState
	{
		Normal,
		Hover,
		Down,
		Disabled
	}

	public enum TextChangeAction
	{
		Commit,
		FocusNext,
		FocusPrevious
	}

	public enum TextChangePanelState
	{
		Normal,
		Error,
		ErrorWithIcon
	}

    public enum MoveDirection
    {
        None,
        Forward,
        Back,
        // other versions' names
        Next = Forward,
        Right = Forward,
        Previous = Back,
        Prev = Back,
        Left = Back
    }

	public enum SelectorPosition
	{
		None,
		Left,
		Middle,
		Right,
		// other versions' names: the first of a list (moves on only), the last (moves back only),
		// one between (both ways), and one that cannot move (alone, or a framed region)
		Top = Left,
		Bottom = Right,
		Both = Middle,
		Single = None,
		Region = None,
		Undefined = None,
		Unknown = None
	}

	internal enum FillTriangleDirection
	{
		LeftCorner,
		RightCorner
	}

	/// <summary>
	/// Event signatures used when picking code targets and stepping through replacements.
	/// </summary>
	public delegate void StuckHintHidingEventHandler(object sender, HideHintArgs ea);

	public delegate void TargetSelectedEventHandler(object sender, TargetSelectedEventArgs ea);

	public delegate void IterateElementEventHandler(object sender, IterateElementEventArgs ea);

	public delegate void TextChangeSelectorMovedEventHandler(object sender, TextChangeArgs ea);

	public delegate void LocationChangedEventHandler(object sender, TargetPickerLocation newLocation);

	/// <summary>
	/// The handler supplies the document changes to represent through the out parameter.
	/// </summary>
	public delegate void ChangeRepresentorPrepareEventHandler(object sender, out IDocChangeElementCollection docChanges);

    public delegate void SelectorMovedEventHandler(object sender, SelectorMovedEventArgs ea);
}
