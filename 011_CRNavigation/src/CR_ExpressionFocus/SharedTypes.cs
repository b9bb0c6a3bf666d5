/*
 * Declares enums and one color interface shared by several navigation namespaces; none of them
 * contains logic. The enums marked [Flags] are bit sets meant to be combined, while the others are
 * single numbered choices.
 */
using System;

namespace CR_ExpressionFocus
{
	public enum FocusDirection
    { Forward, Backward}
}

namespace CR_GoToNextMember
{
	public enum MemberSearchDirection { Down, Up };
}

namespace CR_Navigation
{
	public enum  NavigationType {
		NavigateAll,
		NavigateFirst,
		NavigateLast,
		NavigateNext,
		NavigatePrev,
		NavigateEnd,
		NavigateCommand,
		Default
	}
}

namespace CR_OpenFilePicker
{
	/// <summary>
	/// Supplies the colors for drawing nodes and text through get-only properties.
	/// </summary>
	public interface IColorSet
	{
		System.Drawing.Color ReadOnlyTextColor { get; }
		System.Drawing.Color BackgroundNodeColor { get; }
		System.Drawing.Color BackgroundFocusedNodeColor { get; }
		System.Drawing.Color BackgroundFocusedNodeOutlineColor { get; }
		System.Drawing.Color NormalTextColor { get; }
		System.Drawing.Color FocusedNormalTextColor { get; }
		System.Drawing.Color FocusedReadOnlyTextColor { get; }
		System.Drawing.Color FilteredTextColor { get; }
		System.Drawing.Color NoiseTextColor { get; }
		System.Drawing.Color EmphasisParentGroupColor { get; }

	}
}

namespace CR_QuickNav
{
	/// <summary>
	/// Each access level has its own bit. All ORs the five levels together, 2+4+8+16+32 = 62, which
	/// leaves out Empty (0) and Invalid (1).
	/// </summary>
	[Flags]
	public enum AccessFilters
	{
		Empty = 0,
		Invalid = 1,
		Private = 2,
		Protected = 4,
		Internal = 8,
		ProtectedInternal = 16,
		Public = 32,
		All = Private | Protected | Internal | ProtectedInternal | Public
	}
	/// <summary>
	/// AllMembers is 2+4+8+16 = 30 and AllTypes is 64+128+256+512+1024+8192 = 10176. All adds
	/// LocalVariablesAndParameters to these for 10238, so NameSpace and SourceFile are excluded.
	/// </summary>
	[Flags]
	public enum ElementTypes
	{
		Empty = 0,
		Invalid = 1,
		Method = 2,
		Property = 4,
		Event = 8,
		Field = 16,
		LocalVariablesAndParameters = 32,
		Class = 64,
		Interface = 128,
		Struct = 256,
		Enum = 512,
		Delegate = 1024,
		NameSpace = 2048,
		SourceFile = 4096,
		Module = 8192,
		AllMembers = Method | Property | Event | Field,
		AllTypes = Class | Interface | Struct | Enum | Delegate | Module,
		All = AllMembers | AllTypes | LocalVariablesAndParameters
	}

	/// <summary>
	/// IgnoreStringFilter is 0, which is the value a variable has when no bit is set. The other two
	/// members are separate single bits.
	/// </summary>
	[Flags]
	public enum FilterType
	{
		IgnoreStringFilter = 0,
		IgnoreTypeFilter = 1,
		UseAllFilters = 2
	}

	public enum FiltersAlignment { Vert, Horz };

	internal enum MoveType { Forward, Back };
	/// <summary>
	/// These values are consecutive numbers rather than bits, so OR-ing them mixes choices; for
	/// example, 2|4 gives 6, which is AllFiles.
	/// </summary>
	public enum LocationFilters
	{
		Empty = 0,
		Invalid = 1,
		CurrentFile = 2,
		CurrentNamespace = 3,
		CurrentSolution = 4,
		CurrentProject = 5,
		AllFiles = 6
	}

	internal enum ParamType { In, Out, Ref };

	internal enum QuickNavAction
	{
		None,
		Close,
		Highlight
	}
}

namespace CR_RecentFiles
{
	public enum FileType
	{
		ntSolution,
		ntProject,
		ntFile
	}
	public enum MoveType { Forward, Back };
}

namespace CR_StepIntoMember
{
	public enum Accessor { None, Getter, Setter, Adder, Remover };
}

namespace CR_TableSizeUI
{
	public enum NavigationStyle { TwoDimensional, OneDimensional };

	public enum TableMode
	{
		GetTableDimensions, SelectingCellLocation, InsertingRow, InsertingColumn, DeletingRows, DeletingColumns, None
	}
}
