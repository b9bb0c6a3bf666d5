/*
 * Defines a picker that collects IContextProvider instances added one at a time.
 */
namespace DevExpress.CodeRush.Core {
	public interface IContextPicker {
		void Add(IContextProvider iContextProvider);
	}
}
