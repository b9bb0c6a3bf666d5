/*
 * Abstract base for passes that rewrite a LanguageElementCollection. It keeps the given
 * DeclarationCache for subclasses to read through Cache.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Decompiler {
	abstract class Optimizer {
		protected DeclarationCache _Cache;
		public abstract LanguageElementCollection Optimize(LanguageElementCollection elements);
		public Optimizer(DeclarationCache cache) {
			_Cache = cache;
		}
		protected DeclarationCache Cache {
			get { return _Cache; }
		}
	}
}
