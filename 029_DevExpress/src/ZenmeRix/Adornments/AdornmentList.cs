/*
 * Adornment list that lazily yields each distinct non-null owner once, in order of first
 * appearance.
 */
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Adornments {
	public class AdornmentList : List<AdornmentBase> {
		public IEnumerable<IAdornmentOwner> GetAdornmentOwners() {
			// The dictionary serves as a set of owners already yielded; its values are never read.
			Dictionary<IAdornmentOwner, IAdornmentOwner> helper = new Dictionary<IAdornmentOwner, IAdornmentOwner>();
			foreach (AdornmentBase adornment in this) {
				IAdornmentOwner owner = adornment.Owner;
				if (owner == null || helper.ContainsKey(owner))
					continue;
				helper.Add(owner, null);
				yield return owner;
			}
		}
	}
}
