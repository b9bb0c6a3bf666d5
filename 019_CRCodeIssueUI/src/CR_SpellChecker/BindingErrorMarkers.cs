using System.Collections.Generic;
using System.ComponentModel;

namespace CR_SpellChecker
{
	/// <summary>
	/// The checked markers as a list that views bind to: ErrorMarkers adds and removes each marker here too, so a bound
	/// view follows the checks.
	/// </summary>
	public class BindingErrorMarkers : BindingList<ErrorMarker>
	{
		public void RemoveRange(IEnumerable<ErrorMarker> markers)
		{
			foreach (ErrorMarker marker in new List<ErrorMarker>(markers))
				Remove(marker);
		}
	}
}
