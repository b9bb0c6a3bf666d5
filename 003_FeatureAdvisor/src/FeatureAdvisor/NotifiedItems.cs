/*
 * Defines an empty class with only a do-nothing parameterless constructor.
 */
namespace FeatureAdvisor 
{
	public class NotifiedItems
	{
		public NotifiedItems ()
		{
		}
	}
}
