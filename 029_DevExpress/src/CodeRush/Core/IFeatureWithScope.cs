/*
 * Extends IFeature with a scope string; the attribute hides it from editor browsing.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IFeatureWithScope : IFeature {
		string Scope { get; }
	}
}
