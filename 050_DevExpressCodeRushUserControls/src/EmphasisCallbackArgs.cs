/*
 * Bundles a Graphics, bounds, a column range and a CodeEmphasis for a callback, which can change
 * the emphasis or set pixel extents; CodeEmphasisChanged and HasEmphasisCoordinates report what it
 * did.
 */
using System.Drawing;

namespace DevExpress.CodeRush.UserControls {
	public class EmphasisCallbackArgs {
		public Graphics Graphics;
		public Rectangle Bounds;
		public int StartColumn;
		public int EndColumn;
		/// <summary>
		/// int.MinValue marks an extent as unset, and HasEmphasisCoordinates is true only once both
		/// extents are set.
		/// </summary>
		public int EmphasisStartX = int.MinValue;
		public int EmphasisEndX = int.MinValue;
		public bool CodeEmphasisChanged = false;
		CodeEmphasis _CodeEmphasis = CodeEmphasis.Normal;
		public EmphasisCallbackArgs(CodeEmphasis emphasis) {
			this._CodeEmphasis = emphasis;
		}
		public CodeEmphasis CodeEmphasis {
			get { return _CodeEmphasis; }
			set {
				// Compares with the current value rather than the constructor's, so assigning an
				// unchanged value afterwards resets the flag to false.
				CodeEmphasisChanged = this._CodeEmphasis != value;
				this._CodeEmphasis = value;
			}
		}
		public bool HasEmphasisCoordinates() {
			return EmphasisStartX != int.MinValue && EmphasisEndX != int.MinValue;
		}
	}
}
