using System;

namespace DevExpress.CodeRush.Core {
	public static partial class Predicates {
		/// <summary>
		/// A predicate that holds where either of the two holds (the second is asked only when the first fails).
		/// </summary>
		public static Predicate<T> OrElse<T>(Predicate<T> first, Predicate<T> second) {
			return item => first(item) || second(item);
		}
	}
}
