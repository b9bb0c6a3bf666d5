using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace Refactor_IntroduceParameterObject {
	internal class AncestryComparer : IComparer {
		private ISourceTreeResolver _Resolver;

		public AncestryComparer(ISourceTreeResolver resolver) {
			_Resolver = resolver;
		}

		/// <summary>
		/// Sorts base types before the types derived from them and nulls last; unrelated types
		/// compare equal, so their order is up to the sort.
		/// </summary>
		public int Compare(object x, object y) {
			ITypeElement tx = x as ITypeElement;
			ITypeElement ty = y as ITypeElement;

			if (tx == null && ty == null) {
				return 0;
			}

			if (tx == null || ty == null) {
				if (tx != null) {
					return -1;
				}

				return 1;
			}

			if (TypeComparer.TypeIsDerivedFrom(_Resolver, tx, ty)) {
				return 1;
			}

			if (TypeComparer.TypeIsDerivedFrom(_Resolver, ty, tx)) {
				return -1;
			}

			return 0;
		}
	}
}
