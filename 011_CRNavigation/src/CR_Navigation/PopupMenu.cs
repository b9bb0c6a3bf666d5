/*
 * PointsHelper turns source positions into screen points through the active text view, for the end
 * of an element's name or the line just below the caret. PopupMenu is built only through
 * CreateInstance, which makes one button per navigable element of a NavigationHelperBase. Each
 * button is captioned with the element's description or name, tagged with the element and given
 * its glyph. When an item is accepted, the Accepted event receives the element together with the
 * same helper. While its events are hooked, an editor scroll hides the active popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using PopupButton = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem;
using BarItem = DevExpress.ZenmeRix.Controls.XtraBars.BarItem;
using DevExpress.CodeRush.StructuralParser;
using CR_Navigation.NavExt;

namespace CR_Navigation
{
	class PointsHelper
	{
		/// <summary>
		/// Maps the source point to view coordinates with GetPoint, then to screen coordinates.
		/// This needs an active text view.
		/// </summary>
		public static Point Convert(SourcePoint point)
		{
			return CodeRush.TextViews.Active.ToScreenPoint(CodeRush.TextViews.Active.GetPoint(point));
		}
		
		private static Point GetCaretScreenPoint()
		{
			SourcePoint sp = CodeRush.Caret.SourcePoint;
			
			return CodeRush.TextViews.Active.ToScreenPoint(CodeRush.TextViews.Active.GetPoint(sp));
		}
		
		/// <summary>
		/// If an element has no name range, the search moves on to following nodes. It gives up
		/// after 5 steps or when it runs out of nodes.
		/// </summary>
		private static SourceRange GetActualNameRange(LanguageElement active, int iterationLevel)
		{
			if (active == null)
				return SourceRange.Empty;
			
			if (!active.NameRange.IsEmpty)
				return active.NameRange;
			
			// Starting from 0, the start node and up to five following nodes are checked. The
			// sixth empty name raises the level to 6 and ends the search.
			iterationLevel++;
			if (iterationLevel > 5)
				return SourceRange.Empty;
			
			return GetActualNameRange(active.NextNode, iterationLevel);
		}
		
		public static Point GetNameEndOfLangElementScreenPoint(bool newLine)
		{
			SourcePoint sp;
			var active = CodeRush.Source.Active;
			var namePoints = GetActualNameRange(active, 0);
			
			// With no name range found, Point.Empty is returned instead of a screen position.
			if (namePoints.IsEmpty)
				return Point.Empty;
			
			// newLine keeps the end column of the name and moves down one line. Otherwise the end
			// of the found name range is used.
			if (newLine)
				sp = new SourcePoint(namePoints.End.Line + 1, namePoints.End.Offset);
			else
				sp = namePoints.End;
			
			return CodeRush.TextViews.Active.ToScreenPoint(CodeRush.TextViews.Active.GetPoint(sp));
		}
		
		public static Point GetCaretPositionScreenPoint()
		{
			var sp = CodeRush.Caret.SourcePoint;
			var indentedCaretPosition = new SourcePoint(sp.Line, sp.Offset);
			var caretScreenPos = CodeRush.TextViews.Active.ToScreenPoint(CodeRush.TextViews.Active.GetPoint(indentedCaretPosition));
			// Moved down one line height so the point lies below the caret line.
			caretScreenPos.Offset(0, CodeRush.TextViews.Active.LineHeight);
			return caretScreenPos;
		}
	}
	class PopupMenu : DevExpress.CodeRush.Core.PopupMenu
    {
        private PopupMenu()
		{
			InitializeComponent();
		}
		
		//Required by Windows.Forms Designer
		System.ComponentModel.IContainer components = null;
			
		private void InitializeComponent() {
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			this.SuspendLayout();
			// 
			// PopupMenu
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(320, 72);
			this.Name = "PopupMenu";
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			this.ResumeLayout(false);

		}
		
		 //----------------------------
		protected override void InitializeEvents()
		{
			base.InitializeEvents();
			// Subscribed here and removed in FinalizeEvents, so the scroll handler lives only
			// while events are hooked.
			EventNexus.EditorScrolled += ehEditorScrolled;
		}
		//-----------------------------
		protected override void FinalizeEvents()
		{
			base.FinalizeEvents();
			EventNexus.EditorScrolled -= ehEditorScrolled;
		}
		//-----------------------------
		protected override void OnItemAccepted(DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			base.OnItemAccepted(e);
			
			// CreateButtons stores the element in Tag. Items whose tag is not an IElement raise no
			// event.
			var element = e.Item.Tag as IElement;
			if (element != null)
				OnAccepted(element);
		}
		
		private static Image GetGlyphImage(IElement lElement)
		{
			Image glyph = null;
			// Any exception from the image lookup is swallowed, leaving glyph null, so the button
			// simply gets no glyph.
			try
			{
				glyph = CodeRush.Resources.SourceModelImages.Images[lElement.ImageIndex];
			}
			catch
			{
			}
			return glyph;
		}
		
		private static IEnumerable<BarItem> CreateButtons(List<IElement> items, List<string> itemsDescription)
		{
			// Null or empty input gives null rather than an empty sequence, and that null is what
			// FillItems receives.
			if (items == null || items.Count == 0)
				return null;
			
			List<BarItem> pbtns = new List<BarItem>();
			for (int idx = 0; idx < items.Count; idx++)
			{
				var item = items[idx];
				
				var pbtn = new PopupButton();
				// Descriptions are read by the same index as items, so the list must be at least
				// as long. A null entry falls back to the element name.
				var desc = itemsDescription[idx];
				if (desc == null)
					pbtn.Caption = item.Name;
				else
					pbtn.Caption = desc;
				
				pbtn.Tag = item;
				
				var img = GetGlyphImage(item);
				if (img != null)
					pbtn.Glyph = img;
				
				pbtns.Add(pbtn);
			}
			
			return pbtns;
		}

		public static PopupMenu CreateInstance(Point p, NavigationHelperBase helper)
		{
			// The popup is placed at p with zero size. After Show its opacity is set to 0.
			var pc = new PopupMenu { _Helper = helper, Size = new Size(0, 0), Location = p };
			var pbtns = CreateButtons(helper.NavigableElements, helper.NavigableElementsDesctiption);
			pc.FillItems(pbtns);
			pc.Show();
			pc.Opacity = 0;
			return pc;
		}

		private void OnAccepted(IElement element)
		{
			// The handler is copied locally before the null check, so a concurrent unsubscribe
			// cannot null it between the check and the call.
			var lh = Accepted;
			if (lh != null)
				lh(this, element, _Helper);
		}
		//--------------------
		private void ehEditorScrolled(EditorScrolledEventArgs ea)
		{
			// Scrolls are ignored unless the popup is active. Otherwise it hides, and the scrolled
			// view is invalidated to repaint.
			if (!Active)
				return;
			
			HidePopup();
			
			if (ea.TextView != null)
				ea.TextView.Invalidate();
		}

        private NavigationHelperBase _Helper = null;
        
		/// <summary>
		/// item carries the accepted IElement, typed as object.
		/// </summary>
		public delegate void NavAcceptedEventHandler(object sender, object item, NavigationHelperBase helper);
		public event NavAcceptedEventHandler Accepted;
	}
}
