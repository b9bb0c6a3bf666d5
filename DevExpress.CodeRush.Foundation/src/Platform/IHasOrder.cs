namespace DevExpress.CodeRush.Platform {
	/// <summary>Orders the members of a chain (command listeners, formatters): lowest first.</summary>
	public interface IHasOrder {
		int Order { get; }
	}
}
