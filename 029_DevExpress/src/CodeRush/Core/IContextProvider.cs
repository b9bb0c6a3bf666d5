/*
 * Defines a context with display and context paths and an editable description.
 */
namespace DevExpress.CodeRush.Core {
	public interface IContextProvider {
		string DisplayPath { get; }
		string ContextPath { get; }
		string Description { get; set; }
	}
}
