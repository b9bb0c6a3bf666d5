using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using DevExpress.Mvvm;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using System.Collections.Immutable;
#if CLR45
#endif

namespace DevExpress.CodeRush.Intellisense.UI {
	public class HierarchyFilterItem : FilterItem {
		public HierarchyFilterItem(BindableBase parentViewModel, string hint, IEnumerable<ITypeSymbol> types)
			: base(
				parentViewModel, hint, CompletionType.Namespace, new TextSpan[] { new TextSpan(0, 1) }, null) {
			Types = types;
		}

		public IEnumerable<ITypeSymbol> Types {
			get;
			private set;
		}
	}
}
