using DevExpress.ZenmeRix;
using System.Drawing;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Provides access to DevExpress CodeRush's color syntax settings for an
	/// instance of the <see cref="TextStyle"/> enumeration.
	/// </summary>
	public interface IFontAndColorSetting {
		/// <summary>
		/// Gets the foreground color used for this instance of <see cref="TextStyle"/>. 
		/// </summary>
		Color ForegroundColor { get; }

		/// <summary>
		/// Gets the background color used for this instance of <see cref="TextStyle"/>. 
		/// </summary>
		Color BackgroundColor { get; }

		/// <summary>
		/// Gets a boolean value which indicates whether this instance of
		/// <see cref="TextStyle"/> uses bold font type.
		/// </summary>
		bool IsBold { get; }
	}
}
