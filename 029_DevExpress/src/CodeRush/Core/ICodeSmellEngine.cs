/*
 * Defines the code issue engine's editor surface: UI invalidation, text marker creation,
 * suppression checks, the code fix hint and its geometry, and navigation to issues.
 */
using DevExpress.CodeRush.Core.CodeIssues;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.TextMarkers;

namespace DevExpress.CodeRush.Core {
	public interface ICodeSmellEngine {
		void InvalidateUI();
		void InvalidateSolutionUI();
		ITextMarker CreateTextMarker(TextMarkerType type, TextDocument document, SourceRange range);
		bool IsSuppressed(CodeIssueProvider provider, IElement element);
		/// <summary>
		/// A suppression check can take an element directly or an ISuppressionScope, such as the
		/// one GetSuppressionScope returns.
		/// </summary>
		bool IsSuppressed(CodeIssueProvider provider, ISuppressionScope scope);
		bool CodeFixHintIsActive { get; }
		System.Drawing.Point CodeFixHintLocation { get; }
		/// <summary>
		/// Together with CodeFixHintLocation, this gives the hint's on-screen bounds.
		/// </summary>
		System.Drawing.Size CodeFixHintSize { get; }
		ICodeFixHint CodeFixHint { get; }
		void CloseCodeFixHint();
		void NavigateToIssue(CodeIssue nextIssue);
		/// <summary>
		/// The path-and-point overloads differ in whether a CodeIssue is passed and whether the
		/// cursor is placed by a flag or by a TargetButtonMouseCursorPosition.
		/// </summary>
		void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, bool setMouseCursorPos, bool moveHintAboveTheCode);
		void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, CodeIssue issue, bool setMouseCursorPos, bool moveHintAboveTheCode);
		void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, CodeIssue issue, bool moveHintAboveTheCode, TargetButtonMouseCursorPosition mouseCursorPosition);
		bool ZoomWindowHintIsActive { get; }
		bool IsEnabled { get; }
		bool IsSolutionWide { get; }
		ISuppressionScope GetSuppressionScope(IElement element);
	}
}
