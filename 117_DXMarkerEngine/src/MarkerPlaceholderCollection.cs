using System.Collections;

namespace DX_MarkerEngine
{
	/// <summary>
	/// The markers dropped while no view could take them yet, in the order they were dropped; the
	/// engine places them all, first to last, when the document's view is ready.
	/// </summary>
	public class MarkerPlaceholderCollection : CollectionBase
	{
		public int Add(MarkerPlaceholder value)
		{
			return List.Add(value);
		}

		public MarkerPlaceholder this[int index]
		{
			get { return (MarkerPlaceholder)List[index]; }
		}
	}
}
