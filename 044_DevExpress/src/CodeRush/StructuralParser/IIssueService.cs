/*
 * Declares a read-only flag that tells whether issue calculation is active.
 */
namespace DevExpress.CodeRush.StructuralParser {
	public interface IIssueService {
		bool CalculationIsActive { get; }
	}
}
