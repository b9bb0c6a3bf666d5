/*
 * Declares a single operation that commits an expansion described by CommitExpansionArgs.
 */
namespace DevExpress.IntelliRush.Core {
	public interface IExpansionService {
		void CommitExpansion(CommitExpansionArgs args);
	}
}
