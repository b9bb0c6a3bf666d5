using System;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Event arguments for the SmartTags.GetSmartTagItemColors event.
	/// </summary>
	public class GetSmartTagItemColorsEventArgs : EventArgs
	{
		SmartTagPopupMenuColors _PopupMenuColors;

		/// <summary>
		/// Initializes a new instance of the GetSmartTagItemColorsEventArgs class.
		/// </summary>
		public GetSmartTagItemColorsEventArgs()
		{
		}

		/// <summary>
		/// Gets or sets the popup menu color scheme. 
		/// </summary>
		/// <value>PopupMenuColors</value>
		public SmartTagPopupMenuColors PopupMenuColors
		{
			get
			{
				return _PopupMenuColors;
			}
			set
			{
				// Null is ignored, so a scheme already assigned cannot be cleared. The property is
				// null only until the first non-null assignment.
				if (value == null)
					return;
				_PopupMenuColors = value;
			}
		}
	}
}
