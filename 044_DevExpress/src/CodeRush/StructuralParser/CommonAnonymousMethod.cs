/*
 * A CommonElement that also keeps an ordered parameter list: AddParameter skips null and appends
 * in call order, and Parameters returns that same collection, not a copy.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser {
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
	[Serializable]
	internal class CommonAnonymousMethod : CommonElement, IWithParameters, IParameterSetter {
		CommonParameterCollection _Parameters = new CommonParameterCollection();
		public CommonAnonymousMethod(string name, LanguageElementType elementType)
			: base(name, elementType) {
		}
		public void AddParameter(CommonParameter parameter) {
			if (parameter != null)
				_Parameters.Add(parameter);
		}
		public IParameterElementCollection Parameters { get { return _Parameters; } }
	}
}
