/*
 * Animates a beacon at the start line and column given to the inherited Start, drawn in Color; all
 * timing and lifetime come from AnimationFrame.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore.Adornments;

namespace DevExpress.CodeRush.PlugInCore {
	public class LocatorBeacon : AnimationFrame {
		public LocatorBeacon(IContainer container) : base(container) { }
		public LocatorBeacon() : base() { }
		protected override ITextViewDocumentAdornment CreateAnimatedAdornment() {
			return new LocatorBeaconDocAdornment(CenterDocPoint, Color);
		}
		DocPoint CenterDocPoint => new DocPoint(Line, 0.7f, Column, 0f);
	}
}
