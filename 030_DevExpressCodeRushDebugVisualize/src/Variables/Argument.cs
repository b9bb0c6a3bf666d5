/*
 * Represents a debugger argument as a variable whose visual is locked on both left and right
 * sides, and reports whether the argument is passed as out or ref.
 */
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.DebugVisualizer.Variables {
	public class Argument :
		Variable<ArgumentInfo> {

		private Argument(ITextBuffer buffer, ArgumentInfo info)
			: base(buffer, info)
		{ }

		public override bool LockLeft {
			get { return true; }
		}

		public override bool LockRight {
			get { return true; }
		}

		public bool IsOutArgument {
			get { return Info.IsOutArgument; }
		}

		public bool IsRefArgument {
			get { return Info.IsRefArgument; }
		}

		/// <summary>
		/// Returns null instead of throwing when info is null, because the base constructor rejects
		/// null info.
		/// </summary>
		internal static Argument Create(ITextBuffer buffer, ArgumentInfo info) {
			return info is null ? null : new Argument(buffer, info);
		}
	}
}
