/*
 * Creates a line adornment for an element frame, or returns null when the frame is null.
 */
namespace DevExpress.ZenmeRix.Adornments {
	public class AdornmentFactory {
		public AdornmentFactory() {
		}
		public virtual LineAdornment CreateLine(IElementFrame binding) {
			if (binding == null)
				return null;
			return new LineAdornment(binding);
		}
	}
}
