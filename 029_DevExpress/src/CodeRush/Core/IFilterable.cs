/*
 * Declares display and filter text, plus a separate contract for a description.
 */
namespace DevExpress.CodeRush.Core {
	public interface IFilterable {
		string DisplayText { get; }
		string FilterText { get; }
	}

	public interface IFilterableDescription {
		string Description { get; }
	}
}
