// Stand-in for the IDE shell's extension methods on its UI data sources
// (Microsoft.Internal.VisualStudio.PlatformUI), which the served shell package (17.x) doesn't hold:
// the typed read that 058's quick-launch search uses.
namespace Microsoft.Internal.VisualStudio.PlatformUI
{
	public static class DataSourceExtensions
	{
		/// <summary>The named property's value as T (null, or the default, when it has none).</summary>
		public static T GetTypedValue<T>(this DataSource dataSource, string name)
		{
			object value = dataSource.GetValue(name);
			return value == null ? default(T) : (T)value;
		}
	}
}
