using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DevExpress.CodeRush.Foundation.Intellisense;

namespace DevExpress.CodeRush.Intellisense {
	class VBParamModifiersProvider : IParamModifiersProvider {
		public string GetModifierText(IParameter param) {
			return string.Empty;
		}

		public string GetDescriptionText(IParameter param) {
			if (param == null)
				return string.Empty;

			// Type comes before name: TypeName "Integer" and Name "count" give "Integer count".
			return string.Format("{0} {1}", param.TypeName, param.Name);
		}
	}
}
