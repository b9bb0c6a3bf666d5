using System;
using System.Drawing;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Describes the SmartTag item method displayed in a SmartTag menu.
    /// </summary>
    public class SmartTagItem : ISmartTagItem
	{
		private	string _Name;
		private	string _Caption;
		private	string _HintText;
		private string _ParentMenu;
		private	string _HintCaption;
		private	SmartTagItemType _ItemType;
		private SmartTagItemCollection _Items;
		private SmartTagProviderBase _Provider;
        private TransparentBitmap _Image;

		#region Cstors
		public SmartTagItem() : this(string.Empty)
		{
		}
		
		/// <summary>
		/// The caption starts equal to the name. The sub-item collection always exists, so
		/// HasSubItems depends only on its count.
		/// </summary>
		public SmartTagItem(string name)
		{
			_Name = name;
			_Caption = name;
			_Items = new SmartTagItemCollection();
		}
		#endregion

		#region Implementation of ISmartTagItem
		/// <summary>
		/// Gets the SmartTag item's subitems.
		/// </summary>
		ISmartTagItem[] ISmartTagItem.GetSubMenuItems()
		{
			// Returns a snapshot array, so later AddItem calls do not change it.
			return _Items.ToArray();
		}
		/// <summary>
		/// Returns a sub-menu item with the specified name.
		/// </summary>
		/// <param name="name">String. Specifies the name of the item to get.</param>
		ISmartTagItem ISmartTagItem.GetSubMenuItem(string name)
		{
			// Null when there are no sub-items. Otherwise this is a case-sensitive name match
			// where the first match wins.
			return FindItem(name);
		}
		/// <summary>
		/// Displays a preview of the change being proposed by the active shortcut.
		/// </summary> 
		/// <param name="rect">Rectangle. Defines a rectangle specifying where the preview starts.</param>
		void ISmartTagItem.ShowPreview(Rectangle rect)
		{
			OnShowPreview(new SmartTagShowPreviewEventArgs(rect));
		}
		/// <summary>
		/// Displays a preview of the change being proposed by the active shortcut.
		/// </summary>
		/// <param name="rect">Rectangle. Defines a rectangle specifying where the preview starts.</param>
		/// <param name="previewRectangles">Rectangle array. Defines a collection of rectangles specifying where the preview will take place.</param>
		/// <param name="hintLegend">HintSurface. Defines a HintSurface.</param>
		void ISmartTagItem.ShowPreview(Rectangle rect, out Rectangle[] previewRectangles, out HintSurface hintLegend)
		{
			// The outputs are assigned first because the language requires it. The finally block
			// then overwrites them, so they carry whatever handlers added even if one throws.
			previewRectangles = null;
			hintLegend = null;

			SmartTagShowPreviewEventArgs args = new SmartTagShowPreviewEventArgs(rect);
			try
			{
				OnShowPreview(args);
			}
			finally
			{
				previewRectangles = args.Rectangles;
				hintLegend = args.HintLegend;
			}
		}
		/// <summary>
		/// Hides a preview of the change being proposed by the active shortcut.
		/// </summary>
		/// <param name="rect">Rectangle. Defines a rectangle specifying where the preview starts.</param>
		void ISmartTagItem.HidePreview(Rectangle rect)
		{
			OnHidePreview(new SmartTagHidePreviewEventArgs(rect));
		}

		/// <summary>
		/// Raises the ItemSelected event.
		/// </summary>
		/// <param name="item">ISmartTagItem. Specifies the selected menu item.</param>
		void ISmartTagItem.SelectMenuItem(ISmartTagItem item)
		{
			// A sub-item that is not a SmartTagItem reaches the handlers as null.
			OnItemSelected(item as SmartTagItem);
		}

		/// <summary>
		/// Raises the Execute event.
		/// </summary>
		void ISmartTagItem.Execute()
		{
			OnExecute();
		}
		/// <summary>
		/// Gets the context string.
		/// </summary>
		/// <returns>String. Returns a context string.</returns>
		string ISmartTagItem.GetContextString()
		{
			// This item type provides no context string.
			return string.Empty;
		}

		/// <summary>
		/// Gets whether the item has any subitems.
		/// </summary>
		bool ISmartTagItem.HasSubMenuItems
		{
			get
			{
				return HasSubItems;
			}
		}

		/// <summary>
		/// Gets whether we should sort sub menu items in the imagemap. Always true.
		/// </summary>
		bool ISmartTagItem.SortSubMenuItems
		{
			get
			{
				return true;
			}
		}
		#endregion

		/// <summary>
		/// Raises the ShowPreview event.
		/// </summary>
		/// <param name="args">SmartTagShowPreviewEventArgs. Specifies the event data.</param>
		protected virtual void OnShowPreview(SmartTagShowPreviewEventArgs args)
		{
			// With no handlers there is no preview. The out overload then returns an empty array
			// and a null legend.
			if(ShowPreview == null)
				return;
			ShowPreview(this, args);
		}
		/// <summary>
		/// Raises the HidePreview event.
		/// </summary>
		/// <param name="args">SmartTagHidePreviewEventArgs. Specifies the event data.</param>
		protected virtual void OnHidePreview(SmartTagHidePreviewEventArgs args)
		{
			if(HidePreview == null)
				return;
			HidePreview(this, args);
		}
		/// <summary>
		/// Raises the ItemSelected event.
		/// </summary>
		/// <param name="item">SmartTagItem. Specifies the selected menu item.</param>
		protected virtual void OnItemSelected(SmartTagItem item)
		{
			if(ItemSelected == null)
				return;
			// The sender is this item, and the second argument is the chosen sub-item.
			ItemSelected(this, item);
		}
		/// <summary>
		/// Raises the Execute event.
		/// </summary>
		protected virtual void OnExecute()
		{
		if(Execute == null)
			return;
		Execute(this, EventArgs.Empty);
		}
    /// <summary>
    /// Adds a new menu item.
    /// </summary>
    /// <param name="item">SmartTagItem. Specifies the menu item to add.</param>
		public void AddItem(SmartTagItem item)
    {
      _Items.Add(item);
    }

    /// <summary>
    /// Returns a sub-menu item with the specified name.
    /// </summary>
    /// <param name="name">String. Specifies the name of the item to find.</param>
    public SmartTagItem FindItem(string name)
    {
			// Returns null early when there are no sub-items to search.
			if (!HasSubItems) return null;
      // The comparison is culture-sensitive and case-sensitive. A null name matches a sub-item
      // whose Name is also null.
      foreach (SmartTagItem item in _Items)
	    if(string.Compare(item.Name, name, false) == 0)
		return item;
      return null;
    }

		/// <summary>
		/// Gets or sets the name of the SmartTag item.
		/// The name of the SmartTag item is typically a method name incorporating some of the parameter values
		/// (for example, "Extract Method {name}").
		/// </summary>
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}

        /// <summary>
        /// Gets or sets the caption of the SmartTag item (a verbose description of the operation the SmartTag item performs).
        /// </summary>
        /// <value>String</value>
        public string Caption
		{
			get
			{
				return _Caption;
			}
			set
			{
				_Caption = value;
			}
		}

        /// <summary>
        /// Gets or sets the caption displayed in the matrix of SmartTag item when the SmartTag item is highlighted.
        /// </summary>
        /// <value>String</value>
        public string HintCaption
		{
			get
			{
				return _HintCaption;
			}
			set
			{
				_HintCaption = value;
			}
		}

        /// <summary>
        /// Gets or sets the text of the SmartTag item displayed in the shortcut hint when the SmartTag item is accepted.
        /// </summary>
        /// <value>String</value>
        public string HintText
		{
			get
			{
				return _HintText;
			}
			set
			{
				_HintText = value;
			}
		}
        /// <summary>
        /// Gets or sets the name of the parent SmartTag item.
        /// </summary>
        /// <value>String</value>
        public string ParentMenu
		{
			get
			{
				return _ParentMenu;
			}
			set
			{
				_ParentMenu = value;
			}
		}
    /// <summary>
    /// Gets whether we should show big hint. Always true.
    /// </summary>
    public bool ShowBigHint
    {
      get
      {
        return true;
      }
    }

        /// <summary>
        /// Gets whether there are any subitems attached to the SmartTag item.
        /// </summary>
        /// <value>Boolean</value>
        private bool HasSubItems
		{
			get
			{
				return _Items != null && _Items.Count > 0;
			}
		}

		/// <summary>
		/// Returns a collection of subitems attached to the SmartTag item.
		/// </summary>
		public ReadOnlySmartTagItemCollection Items
		{
			get
			{
				// Each read builds a new read-only snapshot, so items added later appear only on a
				// new read.
				return new ReadOnlySmartTagItemCollection(_Items);
			}
		}

        /// <summary>
        /// Gets or sets the type of the SmartTag item.
        /// </summary>
        /// <value>SmartTagItemType</value>
        public SmartTagItemType ItemType
		{
			get
			{
				return _ItemType;
			}
			set
			{
				_ItemType = value;
			}
		}

        /// <summary>
        /// Gets or sets the index of the SmartTag item's bitmap inside the parent popup menu image list.
        /// </summary>
        /// <value>Integer</value>
        public int ImageIndex { get; set; }

        /// <summary>
        /// Gets or sets the bitmap image for the SmartTag item.
        /// </summary>
        /// <value>Image</value>
        public Bitmap Image
		{
			get
			{
				// There is no image until Image or ImageBackColor has been set.
				if (_Image == null)
					return null;
				return _Image.Bitmap;
			}
			set
			{
				// The first setter call creates the TransparentBitmap and later calls update it,
				// so the bitmap and the transparent colour can be set in either order.
				if (_Image == null)
					_Image = new TransparentBitmap(value);
				else
          _Image.Bitmap = value;
			}
		}

        /// <summary>
        /// Gets or sets a color that will be used as a transparent color to build an icon 
        /// for the SmartTag item.
        /// </summary>
        /// <value>Color</value>
        public Color ImageBackColor
		{
			get
			{
				// Color.Empty when neither Image nor ImageBackColor has been set.
				if (_Image == null)
					return Color.Empty;
				return _Image.TransparentColor;
			}
			set
			{
				if (_Image == null)
					_Image = new TransparentBitmap(value);
				else
          _Image.TransparentColor = value;
			}
		}

        /// <summary>
        /// Gets the icon image of the SmartTag item.
        /// </summary>
        /// <value>TransparentBitmap</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TransparentBitmap TransparentBitmap
        {
          // Null until Image or ImageBackColor is assigned.
          get{return _Image;}
        }
    /// <summary>
    /// Occurs when the SmartTag item is about to get focus.
    /// </summary>
    public event SmartTagShowPreviewEventHandler ShowPreview;
    /// <summary>
    /// Occurs when the SmartTag item is about to loose focus.
    /// </summary>
    public event SmartTagHidePreviewEventHandler HidePreview;
    /// <summary>
    /// Occurs when the SmartTag item is selected.
    /// </summary>
    public event SmartTagItemSelectedEventHandler ItemSelected;

    /// <summary>
    /// Occurs when the SmartTag item is accepted.
    /// </summary>
    public event EventHandler Execute;
    /// <summary>
    /// Gets or sets the SmartTagProviderBase that hosts the SmartTag item.
    /// </summary>
    /// <value>SmartTagProviderBase</value>
    public SmartTagProviderBase Provider
    {
      get
      {
        return _Provider;
      }
      set
      {
        _Provider = value;
      }
    }
    //whether a separator is shown before sub item with this property set to true
    public bool BeginGroup { get; set; }
  }
}
