/*
 * Adapts a CodeRush smart tag item to a Visual Studio smart tag action. The caption becomes the
 * display text, and the item's GDI bitmap is converted into a WPF image. ActionSets always returns
 * null, so child items are never exposed as nested action sets. Instead, Invoke builds them on
 * demand and opens them through SmartTagSubMenu at the text view's visual element. An item without
 * children is reported to its parent as selected and then executed.
 */
using DevExpress.CodeRush.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Threading;
using System.Windows.Media;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
namespace DevExpress.ZenmeRix.MefComponents.SmartTags {
	class ZenmeRixSmartTagAction : ISmartTagAction, DevExpress.CodeRush.SmartTags.IVBQuickFixInfo {
		#region Fields
		private IWpfTextView _WpfTextView;
		private ISmartTagItem _Parent, _SmartTagItem;
		private string _DisplayText;
		#endregion

		#region Ctor
		/// <summary>
		/// Passes a null parent, so Invoke on this action skips SelectMenuItem and only executes
		/// the item.
		/// </summary>
		public ZenmeRixSmartTagAction(ISmartTagItem smartTagItem, IWpfTextView wpfTextView) : this(null, smartTagItem, wpfTextView) {
		}
		/// <summary>
		/// action constructor using our provider (parent).
		/// </summary>
		public ZenmeRixSmartTagAction(ISmartTagItem parent, ISmartTagItem smartTagItem, IWpfTextView wpfTextView) {
			_Parent = parent;
			_SmartTagItem = smartTagItem;
			_WpfTextView = wpfTextView;
		}
		/// <summary>
		/// Constructor for a text smart tag item.
		/// </summary>
		/// <param name="displayText"></param>
		public ZenmeRixSmartTagAction(string displayText) {
			_DisplayText = displayText;
		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// Each child gets the item as its parent and reuses this action's text view. This lets a
		/// child open its own submenu and report its selection back to the item.
		/// </summary>
		ReadOnlyCollection<ISmartTagAction> GetSmartTagActionCollection(ISmartTagItem parent, ISmartTagItem[] items) {
			List<ISmartTagAction> result = new List<ISmartTagAction>();
			foreach (ISmartTagItem item in items)
				result.Add(new ZenmeRixSmartTagAction(parent, item, _WpfTextView));
			return new ReadOnlyCollection<ISmartTagAction>(result);
		}
		/// <summary>
		/// Returns null for a missing item or an item without children, which Invoke treats as a
		/// leaf. Otherwise it returns one set holding every child, so the submenu has no
		/// separators.
		/// </summary>
		ReadOnlyCollection<SmartTagActionSet> GetActionSets() {
			if (_SmartTagItem == null || !_SmartTagItem.HasSubMenuItems)
				return null;
			ReadOnlyCollection<ISmartTagAction> subMenuItems = GetSmartTagActionCollection(_SmartTagItem, _SmartTagItem.GetSubMenuItems());
			return new ReadOnlyCollection<SmartTagActionSet>(new List<SmartTagActionSet>() {
				new SmartTagActionSet(subMenuItems)
			});
		}
		internal void GotFocus() {
		}
		internal void LostFocus() {
		}
		#endregion

		#region ISmartTagAction Members
		public ReadOnlyCollection<SmartTagActionSet> ActionSets {
			get { return null; }
		}
		public string DisplayText {
			get {
				if (!string.IsNullOrEmpty(_DisplayText))
					return _DisplayText;
				// Items that open a further menu get a trailing ellipsis. For example, the caption
				// "Refactor" becomes "Refactor...".
				if (_SmartTagItem.HasSubMenuItems)
					return _SmartTagItem.Caption + "...";
				return _SmartTagItem.Caption;
			}
		}
		public ImageSource Icon {
			get {
				var transparentBitmap = _SmartTagItem.TransparentBitmap;
				if (transparentBitmap == null || !transparentBitmap.IsValidBitmap)
					return null;
				// The clone keeps MakeTransparent from altering the item's own bitmap. The PNG
				// round trip carries the transparency into WPF. OnLoad decodes the pixels
				// immediately, so the frame stays usable after the stream is disposed.
				using (Bitmap bitmap = (Bitmap)transparentBitmap.Bitmap.Clone())
				using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
					bitmap.MakeTransparent(transparentBitmap.TransparentColor);
					bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
					var decoder = new System.Windows.Media.Imaging.PngBitmapDecoder(stream,
						System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat,
						System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
					if (decoder != null && decoder.Frames.Count > 0)
						return decoder.Frames[0];
					return null;
				}
			}
		}
		void ShowSmartTagSubMenu(ReadOnlyCollection<SmartTagActionSet> actionSets) {
			if (_WpfTextView == null)
				return;
			SmartTagSubMenu.Show(_WpfTextView.VisualElement, actionSets);
		}
		public void Invoke() {
			ReadOnlyCollection<SmartTagActionSet> actionSets = GetActionSets();
			if (actionSets != null && actionSets.Count > 0) {
				// When a synchronization context exists, the submenu is posted and opens only
				// after the current call returns. Without one, it opens immediately.
				SynchronizationContext context = SynchronizationContext.Current;
				if (context != null) {
					context.Post((e) => {
						ShowSmartTagSubMenu(actionSets);
					}, null);
				} else {
					ShowSmartTagSubMenu(actionSets);
				}
			} else {
				// The parent is told about the selection before the item executes.
				if (_Parent != null)
					_Parent.SelectMenuItem(_SmartTagItem);

				if (_SmartTagItem != null)
					_SmartTagItem.Execute();
			}
		}
		public bool IsEnabled {
			get { return true; }
		}
		public ISmartTagSource Source {
			get { return null; }
		}
		/// <summary>
		/// A Boolean value that determines if the ISmartTagAction has any additional ISmartTagActions / SmartTagActionSets.
		/// </summary>
		public bool HasSubMenuItems {
			get { return _SmartTagItem != null && _SmartTagItem.HasSubMenuItems; }
		}
		/// <summary>
		/// The underlying menu item represented by the ISmartTagAction.
		/// </summary>
		public DevExpress.CodeRush.Core.ISmartTagItem SmartMenuItem {
			get { return _SmartTagItem; }
		}
		/// <summary>
		/// A string that identifies the name of the current QuickFixInfo.
		/// </summary>
		public string DisplayName {
			get { return DisplayText; }
		}
		#endregion
	}
}
