/*
 * Collects every non-null element passed to Visit into one collection, which the Collection
 * property creates on first access and then keeps.
 */
namespace DevExpress.CodeRush.StructuralParser {
	public class ElementCollectorVisitor : IElementVisitor {
		private IElementCollection _Collection;
		public ElementCollectorVisitor() { }
		public void Visit(IElement element) {
			if(element != null)
				Collection.Add(element);
		}
		public IElementCollection Collection {
			get {
				if(_Collection == null)
					_Collection = new IElementCollection();
				return _Collection;
			}
		}
	}
}
