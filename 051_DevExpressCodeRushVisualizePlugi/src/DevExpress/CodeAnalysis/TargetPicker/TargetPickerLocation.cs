using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.TargetPicker {
	/// <summary>Where a target picker's arrow stands: above or under a node, at an insertion position.</summary>
	public enum TargetPickerLocationType {
		Above,
		Under
	}

	/// <summary>One place a target picker may stop at: the sibling node it is placed by, on which side, and the position to insert at.</summary>
	public class TargetPickerLocation {
		public TargetPickerLocation(SyntaxNode node, TargetPickerLocationType type, IInsertionPositionInfo insertionInfo) {
			Node = node;
			Type = type;
			InsertionInfo = insertionInfo;
		}
		public SyntaxNode Node { get; }
		public TargetPickerLocationType Type { get; }
		public IInsertionPositionInfo InsertionInfo { get; }
	}
}
