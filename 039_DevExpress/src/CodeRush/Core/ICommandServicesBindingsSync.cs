namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The contract under which the command services export themselves as the part that keeps the
	/// IDE's command shortcuts in step with the engine's key bindings.
	/// </summary>
	public interface ICommandServicesBindingsSync {
	}
}
