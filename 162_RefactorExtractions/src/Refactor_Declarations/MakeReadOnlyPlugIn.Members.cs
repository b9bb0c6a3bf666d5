using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Declarations
{
	public partial class MakeReadOnlyPlugIn
	{
		/// <summary>The field the element is, or stands in.</summary>
		Variable GetActiveVariable(LanguageElement element)
		{
			return DeclarationsHelper.GetActiveVariable(element);
		}

		/// <summary>Make read-only's texts (no file held them, nor a class of the refactoring core's UI): its provider's action hint.</summary>
		static class SR
		{
			public const string ActionHint = "Make Read-only";
		}
	}
}
