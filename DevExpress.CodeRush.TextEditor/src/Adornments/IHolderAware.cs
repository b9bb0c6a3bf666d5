namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>A model told when an adornment of it enters and leaves a view's holder.</summary>
	public interface IHolderAware {
		void AddedToHolder();
		void RemovedFromHolder();
	}
}
