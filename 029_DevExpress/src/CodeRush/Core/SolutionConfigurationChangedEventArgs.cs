/*
 * Carries a solution configuration name, which code in this assembly sets once and which stays
 * read-only afterward.
 */
namespace DevExpress.CodeRush.Core
{
	public class SolutionConfigurationChangedEventArgs
	{
		string _ConfigurationName;

		internal SolutionConfigurationChangedEventArgs(string configurationName)
		{
			_ConfigurationName = configurationName;
		}

		public string ConfigurationName
		{ get { return _ConfigurationName; } }
	}
}
