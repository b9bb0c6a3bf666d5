using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.TargetPicker {
	/// <summary>What a target picker is started for: the node the change is placed by (in its document), whether it starts after the node, and the change.</summary>
	public class TargetPickerInfo {
		public Document TargetDocument { get; set; }
		public SyntaxNode TargetNode { get; set; }
		public bool InsertAfter { get; set; }
		/// <summary>The change to place (a <see cref="TargetPickerChangeInfo"/>).</summary>
		public object Info { get; set; }
	}

	/// <summary>The change a target picker places: an <see cref="InsertionBeforeInfo"/> or a <see cref="ReplacementInfo"/>.</summary>
	public class TargetPickerChangeInfo {
		public TargetPickerChangeInfo(object info) {
			Info = info;
		}
		public object Info { get; }
	}

	/// <summary>New nodes inserted at the picked location.</summary>
	public class InsertionBeforeInfo {
		public InsertionBeforeInfo(IEnumerable<SyntaxNode> newNodes) {
			NewNodes = newNodes;
		}
		public IEnumerable<SyntaxNode> NewNodes { get; }
	}

	/// <summary>The target node replaced by <see cref="NewNode"/>, which goes to the picked location (the target moves).</summary>
	public class ReplacementInfo {
		public ReplacementInfo(SyntaxNode newNode) {
			NewNode = newNode;
		}
		public SyntaxNode NewNode { get; }
	}
}
