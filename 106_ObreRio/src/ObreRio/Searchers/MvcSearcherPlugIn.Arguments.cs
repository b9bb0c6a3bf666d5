using DevExpress.CodeRush.StructuralParser;

namespace ObreRio.Searchers {
	// The other half of the MVC searcher: whether an element is the string argument of an MVC call (ActionLink,
	// Action, RedirectToAction, ...) that names an action, or the one after it that names the controller.
	public partial class MvcSearcherPlugIn {
		static int GetArgumentIndex(IElement element) {
			if (!SourceModelUtils.IsActionUsing(element))
				return -1;
			LanguageElement call = SourceModelUtils.GetParentMethodCall(element as LanguageElement, SourcePoint.Empty);
			int actionIndex = SourceModelUtils.GetActionArgumentIndex(call.Name);
			if (actionIndex < 0)
				return -1;
			int index = ((IHasArguments)call).Arguments.IndexOf((Expression)element);
			return index - actionIndex;
		}
		private bool IsMvcActionNameArgument(IElement element) {
			return GetArgumentIndex(element) == 0;
		}
		private bool IsMvcControllerNameArgument(IElement element) {
			return GetArgumentIndex(element) == 1;
		}
	}
}
