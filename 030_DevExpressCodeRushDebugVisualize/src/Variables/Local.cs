using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.DebugVisualizer.Variables {
	/// <summary>
	/// Inline value display for a local variable (a foreach iterator, a query's range variable, ...); the adornment is
	/// locked on its right where the declaration goes on past the name (an initial value), so it stays at the name.
	/// </summary>
	public class Local :
		Variable<VariableInfo> {

		private Local(ITextBuffer buffer, VariableInfo info)
			: base(buffer, info)
		{ }

		public override bool LockLeft {
			get { return false; }
		}

		public override bool LockRight {
			get { return Info.Span.End > Info.NameSpan.End; }
		}

		public bool IsForeachIterator {
			get { return Info.IsForeachIterator; }
		}

		public bool IsQueryIdentifier {
			get { return Info.IsQueryIdentifier; }
		}

		public bool IsFromQueryClauseIdentifier {
			get { return Info.IsFromQueryClauseIdentifier; }
		}

		public bool IsInitializedWithLiteral {
			get { return Info.IsInitializedWithLiteral; }
		}

		internal static Local Create(ITextBuffer buffer, VariableInfo info) {
			return info is null ? null : new Local(buffer, info);
		}
	}
}
