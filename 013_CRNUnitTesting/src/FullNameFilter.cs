/*
 * An NUnit name filter for one full name, used here for namespace filters.
 */
namespace CR_NUnitTesting
{
	using NUnit.Core.Filters;

	public class FullNameFilter : SimpleNameFilter
	{
		public FullNameFilter(string fullName) 
		{ 
			Add(fullName);
		}
	}
}
