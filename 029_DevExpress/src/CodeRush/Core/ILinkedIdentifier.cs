using System;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	///  Defines a text range that must always have identical text.
	/// </summary>
	public interface ILinkedIdentifier : ILinkedIdentifierInfo, IDisposable {

		void Invalidate();

		ILinkedIdentifierList List { get; }
		TextDocument TextDocument { get; }
		bool IsNavField { get; }
		LinkedIdentifierAffix Affix { get; set; }
	}
}
