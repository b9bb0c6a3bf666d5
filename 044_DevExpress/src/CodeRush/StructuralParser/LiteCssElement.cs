/*
 * Base for CSS elements with no children by default: visiting does nothing, child enumeration is
 * empty and child replacement is ignored, while Name is a settable string starting empty.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser {
	internal abstract class LiteCssElement : LiteSolidElement, ICssElement {
		private string _Name = string.Empty;
		protected LiteCssElement()
			: base() {
		}
		#region Overrides
		protected override void Accept(IElementVisitor visitor) {
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			yield break;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		#endregion
		public override int ImageIndex { get { return 0; } }
		public override string Name {
			get {
				return _Name;
			}
			set {
				_Name = value;
			}
		}
	}
}
