using System.Collections.Generic;
using System.Windows;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>The visual shown for each adornment of a view.</summary>
	public class TextViewAdornmentMap {
		readonly Dictionary<TextViewAdornment, UIElement> visuals = new Dictionary<TextViewAdornment, UIElement>();

		public void SetVisual(TextViewAdornment adornment, UIElement visual) {
			if (adornment == null)
				return;
			if (visual == null)
				visuals.Remove(adornment);
			else
				visuals[adornment] = visual;
		}
		public UIElement GetVisual(TextViewAdornment adornment) {
			UIElement visual;
			if (adornment != null && visuals.TryGetValue(adornment, out visual))
				return visual;
			return null;
		}
		public bool Remove(TextViewAdornment adornment) {
			return adornment != null && visuals.Remove(adornment);
		}
		public void Clear() {
			visuals.Clear();
		}
	}
}
