using DevExpress.CodeRush.StructuralParser;

namespace Refactor_CreateOverload
{
	partial class CreateOverloadRefactoringPlugIn
	{
		/// <summary>The method at the element: the element itself, or the method that holds it.</summary>
		private static Method GetActiveMethod(LanguageElement active)
		{
			if (active == null)
				return null;
			Method method = active as Method;
			if (method != null)
				return method;
			return active.GetParentMethod();
		}
	}
}
