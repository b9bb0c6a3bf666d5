namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>An adornment model that needs room above or below the line its span starts on (the largest asked for wins).</summary>
	public interface IRequireLineTransformation {
		double TopSpace { get; }
		double BottomSpace { get; }
	}
}
