using System.Collections.Generic;

namespace CR_DuplicateCodeUI {
	/// <summary>
	/// The file comparison programs the window can open two duplicates in, in the order they are
	/// tried.
	/// </summary>
	public class KnownComparers {
		public IEnumerable<IComparerProgram> All {
			get { yield return new WinMergeComparer(); }
		}
	}
}
