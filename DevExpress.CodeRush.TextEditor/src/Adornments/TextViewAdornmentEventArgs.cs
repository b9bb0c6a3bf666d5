using System;

namespace DevExpress.CodeRush.Foundation.Adornments {
	public class TextViewAdornmentEventArgs : EventArgs {
		public TextViewAdornmentEventArgs(TextViewAdornment adornment) {
			Adornment = adornment;
		}
		public TextViewAdornment Adornment { get; }
	}
}
