namespace DevExpress.CodeRush.DebugVisualizer.Core {
	/// <summary>
	/// The type of the service's EvaluationEngine property. Nothing sets or reads the property, so the interface has no
	/// members: none is called.
	/// </summary>
	public interface IEvaluationEngine {
	}
}
