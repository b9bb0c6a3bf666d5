/*
 * Shared enumerations for the vertical grid: hit-test areas, property sorting, row change kinds,
 * drag effects and sources, scrollbar visibility, button display modes, summary types, tree button
 * styles, control states and layout styles. None of the members has an explicit value, so each
 * member's integer equals its position, counting from zero.
 */
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid {
	/// <summary>
	/// None is the first member, so it is the default value of an uninitialized HitInfoTypeEnum
	/// field.
	/// </summary>
	public enum HitInfoTypeEnum {
		None,
		Empty,
		Row,
		HeaderCell,
		MultiEditorCellSeparator,
		ExpandButton,
		HeaderCellImage,
		HeaderCellSortShape,
		HeaderCellFilterButton,
		ValueCell,
		Border,
		CustomizationForm,
		OutLeftSide,
		OutRightSide,
		OutTopSide,
		OutBottomSide,
		HeaderSeparator,
		RowEdge,
		RecordValueEdge,
		BandEdge,
		HorzScrollBar,
		VertScrollBar,
		GripPlace
	} ;

	public enum PropertySort {
		NoSort,
		Alphabetical
	}


	/// <summary>
	/// Members are numbered by position, so inserting a value in the middle shifts the integer of
	/// every later member; any code that stores or compares these numbers depends on this order.
	/// </summary>
	public enum RowChangeTypeEnum {
		Add,
		Delete,
		Move,
		RowAssigned,
		Index,
		Expanded,
		Options,
		StyleName,
		Visible,
		Height,
		MaxCaptionLineCount,
		Tag,
		Value,
		FormatType,
		Format,
		Caption,
		CustomizationCaption,
		FieldName,
		SummaryFooter,
		SummaryFooterStrFormat,
		SeparatorString,
		SeparatorKind,
		ImageIndex,
		RowEdit,
		Width,
		CellWidth, 
		FormatString,
		SortOrder,
		Name,
		ReadOnly,
		Enabled,
		TabStop,
		PropertiesAdded,
		PropertiesDeleted,
		PropertiesReplaced,
		PropertiesCleared,
		PropertiesAssigned,
		UserProperty1,
		UserProperty2,
		UserProperty3,
		UserProperty4,
		UserProperty5,
		UserProperty6,
		UserProperty7,
		UserProperty8,
		UserProperty9,
		UserProperty10,
		UnboundType,
		Fixed,
		UnboundExpression,
		ShowUnboundExpressionMenu,
		ToolTip
	}
	public enum RowDragEffect {
		None,
		InsertBefore,
		MoveChild,
		MoveToEnd,
		InsertAfter
	};

	public enum RowDragSource {
		Control,
		CustomizationForm
	}

	/// <summary>
	/// Never is the first member, so it is zero and the default value.
	/// </summary>
	public enum ScrollVisibility {
		Never,
		Auto,
		Both,
		Horizontal,
		Vertical
	}

	public enum ShowButtonModeEnum {
		ShowAlways,
		ShowForFocusedRow,
		ShowForFocusedCell,
		ShowForFocusedRecord,
		ShowOnlyInEditor
	}
	public enum SummaryItemType {
		None,
		Sum,
		Min,
		Max,
		Count,
		Average,
		Custom
	}

	public enum TreeButtonStyle { 
		Default,
		TreeView,
		ExplorerBar
	}
	public enum TreeButtonType {
		TreeViewButton,
		ExplorerBarButton
	}

	public enum VGridState {
		Regular,
		Editing,
		FocusedRowChanging,
		RowDragging,
		RowSizing,
		MultiEditorRowCellSizing,
		HeaderPanelSizing,
		RecordSizing,
		Disposed
	}
	public enum LayoutViewStyle {
		BandsView,
		SingleRecordView,
		MultiRecordView
	}
}
