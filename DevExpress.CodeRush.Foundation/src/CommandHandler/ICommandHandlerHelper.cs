using System;

namespace DevExpress.CodeRush.Foundation.CommandHandler {
	/// <summary>Reads the arguments of the IDE's commands as editor command handlers get them.</summary>
	public interface ICommandHandlerHelper {
		/// <summary>The value of a native VARIANT argument, or null for a null pointer.</summary>
		object GetObjectForNativeVariant(IntPtr pSrcNativeVariant);
	}
}
