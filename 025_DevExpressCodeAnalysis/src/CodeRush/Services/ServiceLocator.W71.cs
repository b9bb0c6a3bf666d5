using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.Services {
	public static partial class ServiceLocator {
		/// <summary>The registered maker of the smart-tag menu as a control; null while none is registered.</summary>
		public static IControlsProviderService ControlsProviderService => GetService<IControlsProviderService>();
	}
}
