/*
 * Adds a Cancel flag that a handler can set before a text expansion runs. The locations,
 * expansions and helper stay with the base class.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public class BeforeTextExpansionEventArgs : TextExpansionEventArgs {
		private bool _Cancel;

		public BeforeTextExpansionEventArgs(SourcePoint[] locations, string[] expansions, TextExpansionHelper helper)
			: base(locations, expansions, helper) {
		}
		public BeforeTextExpansionEventArgs() {
		}
		/// <summary>
		/// Clears the flag along with the base values, so a reused instance starts uncancelled.
		/// </summary>
		public override void ClearValues() {
			base.ClearValues();
			_Cancel = false;
		}
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
}
