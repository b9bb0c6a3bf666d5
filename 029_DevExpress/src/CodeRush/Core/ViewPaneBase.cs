/*
 * Base control for context-sensitive view panes. The host calls OnGetAvailability whenever the
 * context changes; subscribers to GetAvailability decide whether the pane applies. When
 * availability drops from true to false, Hiding is raised. OnShowing and OnGetBestSize pass the
 * same context and sizing requests on to their events. ViewName comes from the class's
 * ViewPaneIDAttribute and, together with SubViewName, forms the serialization ID.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core
{
	public class ViewPaneBase : XtraUserControl
	{
		private string _Title;
		private string _ViewName;
		private string _SubViewName;
		private bool _IsAvailable;

		/// <summary>
		/// For example, ViewName "Outline" with SubViewName "Code" gives "Outline.Code". A null or
		/// empty sub-view name leaves only the ViewName.
		/// </summary>
		public string GetSerializationID()
		{
			string result = ViewName;
			if ((_SubViewName != null) && (_SubViewName != ""))
				result += "." + _SubViewName;
			return result;
		}

		protected virtual void OnHiding()
		{
			if (Hiding != null)
				Hiding(new ViewPaneEventArgs(this));
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void OnGetAvailability(IElement activeElement, IElement declaration, IElementCollection references, out bool isAvailable)
		{
			// With no subscriber the pane is reported unavailable, so a pane must handle
			// GetAvailability to ever appear.
			if (GetAvailability == null)
			{
				isAvailable = false;
				return;
			}
			ViewPaneAvailabilityEventArgs ea = new ViewPaneAvailabilityEventArgs(this, activeElement, declaration, references);
			// The handler starts from false and must opt in by setting IsAvailable to true.
			ea.IsAvailable = false;
			GetAvailability(ea);
			isAvailable = ea.IsAvailable;
		}

		/// <summary>
		/// The out argument is the _IsAvailable field itself, written only once the handlers have
		/// returned. Handlers therefore still read the previous value through IsAvailable. The
		/// property setter is bypassed.
		/// </summary>
		public virtual void OnGetAvailability(IElement activeElement, IElement declaration, IElementCollection references)
		{
			bool oldAvailability = _IsAvailable;
			OnGetAvailability(activeElement, declaration, references, out _IsAvailable);
			// Hiding fires only on a change from true to false, not on repeated unavailable
			// results.
			if ((!_IsAvailable) && (oldAvailability))
				OnHiding();
		}

        /// <summary>
        /// Without a subscriber the caller's width and height are left as they were. Otherwise,
        /// whatever the handler writes into the event arguments is copied back.
        /// </summary>
        public virtual void OnGetBestSize(ref int idealWidth, ref int idealHeight)
        {
			if(GetBestSize == null)
				return;
			ViewPaneBestSizeEventArgs ea = new ViewPaneBestSizeEventArgs(this, idealWidth, idealHeight);
			GetBestSize(ea);
            idealWidth = ea.IdealWidth;
            idealHeight = ea.IdealHeight;
        }
		
		public virtual void OnShowing(IElement activeElement, IElement declaration, IElementCollection references)
		{
			if (Showing == null)
				return;
			ViewPaneShowingEventArgs ea = new ViewPaneShowingEventArgs(this, activeElement, declaration, references);
			Showing(ea);
		}

		protected virtual void OnSubViewChanged()
		{
			if(SubViewChanged != null)
				SubViewChanged(new ViewPaneEventArgs(this));
		}

		[Category("ZenmeRix")]
		[Description("Occurs when the caret moves and context changes. You must handle this event and set ea.IsAvailable to true if your ViewPane is to be displayed.")]
		public event ViewPaneAvailabilityEventHandler GetAvailability;

		[Category("ZenmeRix")]
		[Description("Occurs when the view needs to size itself to the current layout. Called after the Showing event.")]
		public event ViewPaneBestSizeEventHandler GetBestSize;

		[Category("ZenmeRix")]
		[Description("Occurs when the view pane is no longer available, or there is nothing to view. Handle this event to null-out any references allocated/saved in previous GetAvailability or Showing event handlers.")]
		public event ViewPaneEventHandler Hiding;

		[Category("ZenmeRix")]
		[Description("Occurs when the view is shown.")]
		public event ViewPaneShowingEventHandler Showing;

		[Category("ZenmeRix")]
		[Description("Occurs when the SubViewName property changes, typically due to context-sensitive layout changes.")]
		public event ViewPaneEventHandler SubViewChanged;

		[Category("ZenmeRix")]
		[Description("Gets or sets whether this ViewPane is available for the current context.")]
		[Browsable(false)]
		public bool IsAvailable
		{
			get { return _IsAvailable; }
			// Only stores the value; unlike SubViewName, no event is raised.
			set
			{
				if(_IsAvailable == value)
					return;
				_IsAvailable = value;
			}
		}

		[Category("ZenmeRix")]
		[Description("If your ViewPane supports more than one user-selectable sub-views (e.g., a ViewPane that can show code or a class diagram), then specify a unique name for the active view (e.g., \"Code\" or \"Diagram\"). You can also use this string to specify additional user-selectable data that should be stored with a particular (context-sensitive) layout.")]
		public string SubViewName
		{
			get { return _SubViewName; }
			set
			{
				// String equality compares contents, so setting the same text again does not raise
				// SubViewChanged.
				if(_SubViewName == value)
					return;
				_SubViewName = value;
				OnSubViewChanged();
			}
		}

		[Category("ZenmeRix")]
		[Description("The title of this ViewPane.")]
		public string Title
		{
			get { return _Title; }
			set
			{
				if(_Title == value)
					return;
				_Title = value;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ViewName
		{
			get
			{
				// The lookup repeats on every read while the result stays empty. The attribute is
				// looked for on this exact class only, not on its base classes.
				if (_ViewName == null || _ViewName == "")
				{
					Type type = GetType();
					object[] attrs = type.GetCustomAttributes(typeof(ViewPaneIDAttribute), false);
					if (attrs.Length > 0)
						_ViewName = ((ViewPaneIDAttribute)attrs[0]).ID;
					else
						_ViewName = "";
				}
				return _ViewName;
			}
		}
	}
}
