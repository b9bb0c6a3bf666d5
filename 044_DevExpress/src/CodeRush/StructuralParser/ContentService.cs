/*
 * Declares a service that reports whether a named provider is available for an element, with an
 * optional scope resolve result and issue check. It also returns a code preview window that takes
 * code text, an insertion point and display flags, and can be shown or hidden.
 */
#pragma warning disable IDE1006 
namespace DevExpress.CodeRush.StructuralParser {
	public interface IContentService {
		bool IsAvailable(string providerName, IElement element, bool checkIssues);
		bool IsAvailable(string providerName, ScopeResolveResult resolverResult, IElement element, bool checkIssues);
		ICodePreviewWindowBase GetCodePreviewWindowInstance(object textView, SourcePoint point, bool moveByHalfLineUp, bool drawBottom);
	}
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public interface ICodePreviewWindowBase {
		void AddCode(string code);
		void ShowPreview();
		void HidePreview();
		SourcePoint InsertionPoint { get; set; }
		bool MoveByHalfLineUp { get; set; }
		bool DrawBottom { get; set; }
	}
}
#pragma warning restore IDE1006 
