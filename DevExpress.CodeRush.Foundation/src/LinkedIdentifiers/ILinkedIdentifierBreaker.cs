using System;

namespace DevExpress.CodeRush.Foundation.LinkedIdentifiers {
	/// <summary>The engine's part that ends linked-identifier editing; raised when an operation (organizing members) breaks the links.</summary>
	public interface ILinkedIdentifierBreaker {
		event EventHandler LinksBreakExecuted;
	}
}
