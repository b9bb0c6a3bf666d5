using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ExtractInterface
{
	public partial class AddToInterfacePlugIn
	{
		/// <summary>
		/// The member the element belongs to (itself, or the member whose name, type or modifier it is), when that
		/// member is one an interface can declare: a method, a property or an event. Else null.
		/// </summary>
		private Member GetActiveMember(LanguageElement element)
		{
			for (LanguageElement current = element; current != null; current = current.Parent)
			{
				if (current is Method || current is Property || current is Event)
					return (Member)current;
				if (current is TypeDeclaration)
					return null;
			}
			return null;
		}
	}
}
