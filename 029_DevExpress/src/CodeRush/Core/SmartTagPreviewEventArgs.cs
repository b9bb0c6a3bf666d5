using System;
using System.Drawing;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Provides the base for event arguments for the SmartTagItem.ShowPreview and 
    /// SmartTagItem.HidePreview events.
    /// </summary>
    /// <seealso cref="SmartTagItem.ShowPreview">SmartTagItem.ShowPreview</seealso>
    /// <seealso cref="SmartTagItem.HidePreview">SmartTagItem.HidePreview</seealso>
    public abstract class SmartTagPreviewEventArgs : EventArgs
	{
		Rectangle _Rectangle;
		
		/// <summary>
		/// The rectangle is fixed at construction, and derived arguments expose it read-only.
		/// </summary>
		public SmartTagPreviewEventArgs(Rectangle rect)
		{
			_Rectangle = rect;
		}

        /// <summary>
        /// Gets the rectangle that marks the area where an item defines where the preview 
        /// starts or ends.
        /// </summary>
        public Rectangle Rectangle
		{
			get
			{
				return _Rectangle;
			}
		}
	}
    /// <summary>
    /// Provides event arguments for the SmartTagItem.ShowPreview event.
    /// </summary>
    /// <seealso cref="SmartTagItem.ShowPreview">SmartTagItem.ShowPreview</seealso>
    public class SmartTagShowPreviewEventArgs : SmartTagPreviewEventArgs
	{
        private System.Collections.ArrayList _Rectangles;
        private HintSurface _HintLegend;

		/// <summary>
		/// Starts with an empty list, so Rectangles gives an empty array, not null, when no handler
		/// adds any.
		/// </summary>
		public SmartTagShowPreviewEventArgs(Rectangle rect) : base(rect)
		{
			_Rectangles = new System.Collections.ArrayList();
		}

        /// <summary>
        /// Adds a an allotted rectangle to the array of rectangles the item is displayed in.
        /// </summary>
        /// <param name="rect">Rectangle. Specifies the rectangle to add.</param>
		public void AddRectangle(Rectangle rect)
		{
			// Rectangles are kept in the order added, and duplicates are kept.
			_Rectangles.Add(rect);
		}

        /// <summary>
        /// Gets the array of rectangles the item is displayed in.
        /// </summary>
        /// <value>Rectangle array</value>
        public Rectangle[] Rectangles
		{
			get
			{
				// Returns a fresh copy on each read. Edits to the returned array are not stored.
				return (Rectangle[])_Rectangles.ToArray(typeof(Rectangle));
			}
		}

        /// <summary>
        /// Gets or sets the item ability to change the topmost hint.
        /// </summary>
        /// <value>HintSurface</value>
        public HintSurface HintLegend
		{
			get
			{
				return _HintLegend;
			}
			set
			{
				// Assigning the same surface again changes nothing. Null is accepted and clears
				// the legend.
				if(_HintLegend == value)
					return;

				_HintLegend = value;
			}
		}
	}
}
