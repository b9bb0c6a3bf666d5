/*
 * GetTopLogicalOperationElement returns an If's condition directly. Otherwise it climbs through
 * GetLogicalOperationParent until that yields null, then returns the last element reached as an
 * Expression, or null if that element is not one.
 */
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Strings{
	public sealed partial class NullOrEmptyUtils {
		private NullOrEmptyUtils() {
		}

		#region Get Logical Operation from Node

		public static Expression GetTopLogicalOperationElement(LanguageElement active) {
			if (active == null)
				return null;

			if (active is If)
				return ((If)active).Expression;

			LanguageElement tmp = active;
			LanguageElement result = tmp;

			//in case active is not a logical element
			while (tmp != null) {

				result = tmp;
				tmp = GetLogicalOperationParent(tmp);
			}

			return result as Expression;
		}
		#endregion
	}
}
