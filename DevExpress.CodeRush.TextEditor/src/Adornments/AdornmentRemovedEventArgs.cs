using System;
using System.Windows;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>The visual of an adornment left its layer (the editor may remove it itself, as when its line is formatted again).</summary>
	public class AdornmentRemovedEventArgs : EventArgs {
		public AdornmentRemovedEventArgs(TextViewAdornment adornment, UIElement visual) {
			Adornment = adornment;
			Visual = visual;
		}
		public TextViewAdornment Adornment { get; }
		public UIElement Visual { get; }
	}
}
