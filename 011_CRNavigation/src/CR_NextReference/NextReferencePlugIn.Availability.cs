using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace CR_NextReference
{
	public partial class NextReferencePlugIn : StandardPlugIn
	{
		/// <summary>
		/// Whether the element at the caret names a declaration (no class operator) whose name,
		/// overriding declarations or references can be stepped through, in its solution.
		/// </summary>
		private bool NextReferenceIsAvailable()
		{
			LanguageElement active = GetStartElementForNavProvider(null);
			if (active == null || active.Solution == null)
				return false;
			Method method = active as Method;
			if (method != null && method.IsClassOperator)
				return false;
			IElement declaration = this.GetDeclaration(active);
			if (declaration == null)
				return false;
			bool navigateIntoDesignerCode = this._NavigateIntoDesignerCode || SourceModelUtils.IsDesignerFile(active.FileNode);
			return CanExecuteNavProvider(active.Solution as SolutionElement, declaration, navigateIntoDesignerCode);
		}
	}
}
