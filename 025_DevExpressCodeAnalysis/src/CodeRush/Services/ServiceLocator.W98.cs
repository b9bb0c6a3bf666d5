using DevExpress.CodeAnalysis.LinkedIdentifiers;

namespace DevExpress.CodeRush.Services {
	public static partial class ServiceLocator {
		/// <summary>The registered linked identifiers service; null while none is registered.</summary>
		public static ILinkedIdentifierServices LinkedIdentifierService => GetService<ILinkedIdentifierServices>();
	}
}
