using System;

namespace DevExpress.CodeRush.Package {
	/// <summary>What the package knows of its state.</summary>
	[Flags]
	public enum CodeRushStateFlags {
		None = 0,
		/// <summary>The licence lets the features load, and they started without an error.</summary>
		IsErrorFree = 1
	}

	/// <summary>The package's state: the flags set so far.</summary>
	public class CodeRushStateManager {
		public CodeRushStateFlags State { get; private set; }

		public void SetCodeRushStateFlag(CodeRushStateFlags flag) {
			State |= flag;
		}
	}
}
