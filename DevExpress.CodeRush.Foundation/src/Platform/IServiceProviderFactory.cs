using System;

namespace DevExpress.CodeRush.Platform {
	/// <summary>Hands out the IDE's global service provider.</summary>
	public interface IServiceProviderFactory {
		IServiceProvider GetGlobalServiceProvider();
	}
}
