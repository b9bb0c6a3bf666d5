/*
 * Defines a resolver that turns a context string with parameters into a ContextResult.
 */
namespace DevExpress.CodeRush.Core {
	public interface IContextResolver {

		ContextResult Resolve(string context, string parameters);
	}
}
