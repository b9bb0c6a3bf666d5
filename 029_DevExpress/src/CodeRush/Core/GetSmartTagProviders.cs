/*
 * Declares a parameterless handler that returns an array of SmartTagProviderBase objects.
 */
namespace DevExpress.CodeRush.Core {

	public delegate SmartTagProviderBase[] GetSmartTagProvidersHandler();
}
