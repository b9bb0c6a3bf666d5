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

			// Name comes before type: Name "count" and TypeName "Integer" give "count As Integer".
			return string.Format("{0} As {1}", param.Name, param.TypeName);
		}
	}
}
