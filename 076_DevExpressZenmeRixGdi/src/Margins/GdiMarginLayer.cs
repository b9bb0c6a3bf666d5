/*
 * Lets adornments drawn in an editor margin react to the mouse by hooking the window procedure of
 * the edit pane that is the parent of a GDI text view. The constructor finds that pane and scans
 * its child windows for the text pane and the two scrollbars. After that, the pre-procedure hook
 * turns mouse messages into layer-local points and hit-tests the mouse-sensitive adornments. It
 * forwards the event to any adornment it hits and can cancel the pane's default processing. Hover
 * state lives in _ActiveAdornment, which the move, set-cursor and leave paths share, and each
 * change of hover repaints the old and new adornment. WM_SIZE forces a fresh child-window scan,
 * and derived classes supply the layer bounds and may react after the pane has handled the resize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.ToolWindows;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Gdi.TextViews;

using DXPoint = DevExpress.ZenmeRix.Platform.Drawing.Point;
using POINT = DevExpress.CodeRush.Win32.Structs.POINT;

namespace DevExpress.ZenmeRix.Gdi.Margins
{
	/// <summary>
	/// Derived classes define where the layer sits inside the edit pane through GetLayerBounds, and
	/// every point given to adornments is measured from that rectangle's top-left corner.
	/// </summary>
	abstract class GdiMarginLayer : GdiLayerBase
	{
		/// <summary>
		/// The same argument instances are reused for every event of their kind and refilled with
		/// SetValues each time, so a handler sees values that the next event overwrites.
		/// </summary>
		EditorMouseEventArgs _EditorMouseDownArgs;
		EditorMouseEventArgs _EditorMouseDoubleClickArgs;
		EditorMouseEventArgs _EditorMouseMoveArgs;

		HWND _TextViewHandle;
		HWND _VsEditPane;
		HWND _TextEditPane;
		HWND _VerticalScrollbar;
		HWND _HorizontalScrollbar;
		WindowSubClasser _SubClass;
		/// <summary>
		/// Reused request for TrackMouseEvent, made on each new mouse position so that Windows
		/// posts WM_MOUSELEAVE to the edit pane, which the pre hook turns into OnMouseLeave.
		/// </summary>
		TRACKMOUSEEVENT _TrackMouseEventRequestArgs;
		/// <summary>
		/// Both start at 0, so a first move that lands exactly on (0,0) returns the initial false
		/// without any hit test.
		/// </summary>
		int _LastMouseMoveX;
		int _LastMouseMoveY;
		bool _LastMouseMoveHandled;

		/// <summary>
		/// Adornment currently under the pointer, or null; OnMouseMove, OnSetCursor and
		/// OnMouseLeave all update it and send leave and enter notifications when it changes.
		/// </summary>
		VisualObjectAdornment _ActiveAdornment;

		/// <summary>
		/// The class name compared while walking the edit pane's children.
		/// </summary>
		const string CLS_VsTextEditPane = "VsTextEditPane";
		const string CLS_VsEditPane = "VsEditPane";
		const string CLS_VsSplitterRoot = "VsSplitterRoot";

		protected abstract Rectangle GetLayerBounds();

		/// <summary>
		/// Stays true until the text pane and both scrollbars have been found, so the scan is
		/// retried on later calls; WM_SIZE sets it again.
		/// </summary>
		bool _NeedRecalculateWindows = true;

		/// <summary>
		/// Subclassing happens only when an edit pane handle was found; without one no hook is
		/// installed and the layer never receives mouse input. Both handlers are attached before
		/// Enable, so no message is missed.
		/// </summary>
		public GdiMarginLayer(TextView textView)
			: base(textView)
		{
			SaveViewData(textView);
			if (!_VsEditPane.IsEmpty)
			{
				_SubClass = WindowSubClassManager.GetSubClass((IntPtr)_VsEditPane);
				_SubClass.PreWindowProc += ehSubClass_PreWindowProc;
				_SubClass.PostWindowProc += ehSubClass_PostWindowProc;
				_TrackMouseEventRequestArgs = new TRACKMOUSEEVENT();
				_TrackMouseEventRequestArgs.Initialize();
				_SubClass.Enable();
			}
		}
		/// <summary>
		/// Handles are cleared first, so when the view is not a GDI view or has no window, they
		/// stay Empty, and every message handler checks that before doing anything.
		/// </summary>
		void SaveViewData(TextView textView)
		{
			_TextViewHandle = HWND.Empty;
			_VsEditPane = HWND.Empty;

			var iTextView = textView as IGdiTextView;
			if (iTextView == null)
				return;

			var textViewHandle = (HWND)iTextView.Handle;
			if (textViewHandle.IsEmpty)
				return;

			_TextViewHandle = textViewHandle;
			_VsEditPane = textViewHandle.ParentHandle;
			RecalculateChildWindowsIfNeeded();
		}
		/// <summary>
		/// For example, if the vertical scrollbar does not exist yet, the flag stays true and the
		/// next call scans the children again; once all three are found, later calls return at
		/// once.
		/// </summary>
		protected void RecalculateChildWindowsIfNeeded()
		{
			if (!_NeedRecalculateWindows || _VsEditPane.IsEmpty)
				return;
			CollectChildWindows(out _TextEditPane, out _HorizontalScrollbar, out _VerticalScrollbar);
			_NeedRecalculateWindows = _HorizontalScrollbar.IsEmpty || _VerticalScrollbar.IsEmpty || _TextEditPane.IsEmpty;
		}
		/// <summary>
		/// Keeps only the text pane and scrollbars and discards the other windows the scan reports.
		/// </summary>
		protected void CollectChildWindows(out HWND textEditPane, out HWND horizontalScrollbar, out HWND verticalScrollbar)
		{
			HWND codeSmellWindow, errorWarningColumn, bottomRightPanel, rsErrorStripe, jcErrorStripe;
			GetChildWindows(out textEditPane, out codeSmellWindow, out errorWarningColumn, out bottomRightPanel, out verticalScrollbar, out horizontalScrollbar, out rsErrorStripe, out jcErrorStripe);
		}
		protected void GetChildWindows(
			out HWND textEditPane, out HWND codeSmellWindow, out HWND errorWarningColumn,
			out HWND bottomRightPanel, out HWND verticalScrollbar, out HWND horizontalScrollbar,
			out HWND rsErrorStripe, out HWND jcErrorStripe)
		{
			// Walks the edit pane's direct children in z-order, from the first child through
			// GW_HWNDNEXT until the handle is Empty. A window is classified by class name before
			// window text, and anything unmatched is logged as a warning, again on every rescan.
			var siblingWindow = _VsEditPane.GetWindow(WindowRelationship.GW_CHILD);
			var scrollbar1 = HWND.Empty;
			var scrollbar2 = HWND.Empty;
			rsErrorStripe = HWND.Empty;
			jcErrorStripe = HWND.Empty;

			errorWarningColumn = HWND.Empty;
			codeSmellWindow = HWND.Empty;
			bottomRightPanel = HWND.Empty;
			textEditPane = HWND.Empty;
			verticalScrollbar = HWND.Empty;
			horizontalScrollbar = HWND.Empty;

			for (; siblingWindow != HWND.Empty; siblingWindow = siblingWindow.GetWindow(WindowRelationship.GW_HWNDNEXT))
			{
				if (siblingWindow.ClassName == CLS_VsTextEditPane)
				{
					textEditPane = siblingWindow;
					continue;
				}
				// Only two scrollbar slots exist: the first one found fills scrollbar1, and every
				// later one overwrites scrollbar2.
				if (siblingWindow.ClassName == "ScrollBar")
				{
					if (scrollbar1 == HWND.Empty)
						scrollbar1 = siblingWindow;
					else
						scrollbar2 = siblingWindow;
					continue;
				}

				if (siblingWindow.WindowText == "Error Stripe")
				{
					rsErrorStripe = siblingWindow;
					continue;
				}

				// This stripe is taken only when both its text and its exact class name match; a
				// window with the same text but another class is logged as unknown.
				if (siblingWindow.WindowText == "Info Stripe" && siblingWindow.ClassName == "WindowsForms10.Window.23.app.0.378734a")
					{
						jcErrorStripe = siblingWindow;
						continue;
					}

				LogBase<DevExpress.CodeRush.Diagnostics.WindowsHooks.Log>.SendWarning(string.Format(
					"Unknown window: {0}, Text = {1}, Rect = [{2}, {3}, {4}, {5}] Size = ({6}x{7})",
					siblingWindow.ClassName, siblingWindow.WindowText,
					siblingWindow.WindowRect.Left,
					siblingWindow.WindowRect.Top,
					siblingWindow.WindowRect.Right,
					siblingWindow.WindowRect.Bottom,
					siblingWindow.WindowRect.Width,
					siblingWindow.WindowRect.Height));
			}
			// Orientation comes from the SBS_VERT style bit and not from the order found. If
			// neither scrollbar has the bit, the second overwrites the horizontal slot and the
			// vertical one stays Empty, so _NeedRecalculateWindows remains true.
			if (scrollbar1 != HWND.Empty)
			{
				if ((NativeMethods.GetWindowLong(scrollbar1, WindowFieldOffset.GWL_STYLE) & (int)WindowStyles.SBS_VERT) == (int)WindowStyles.SBS_VERT)
					verticalScrollbar = scrollbar1;
				else
					horizontalScrollbar = scrollbar1;

				if (scrollbar2 == HWND.Empty)
					return;
				if ((NativeMethods.GetWindowLong(scrollbar2, WindowFieldOffset.GWL_STYLE) & (int)WindowStyles.SBS_VERT) == (int)WindowStyles.SBS_VERT)
					verticalScrollbar = scrollbar2;
				else
					horizontalScrollbar = scrollbar2;
			}
		}
		/// <summary>
		/// Repositions and resizes a child window while keeping its z-order and activation
		/// unchanged; an Empty handle is ignored.
		/// </summary>
		protected void Move(HWND childWindow, int x, int y, int width, int height)
		{
			if (childWindow == HWND.Empty)
				return;
			NativeMethods.SetWindowPos(childWindow, HWND.Empty, x, y, width, height, WindowPosFlags.SWP_NOACTIVATE | WindowPosFlags.SWP_NOZORDER);
		}
		/// <summary>
		/// The lParam of a mouse message holds the x coordinate in its low word and the y
		/// coordinate in its high word, both in the edit pane's client coordinates.
		/// </summary>
		Point GetLocalCoordinates(IntPtr lparam)
		{
			int x = Logic.LO(lparam.ToInt32());
			int y = Logic.HI(lparam.ToInt32());
			return GetLocalCoordinates(x, y);
		}
		/// <summary>
		/// Subtracts the layer origin: with layer bounds at X=120, Y=10, a pane point (130, 40)
		/// becomes (10, 30).
		/// </summary>
		Point GetLocalCoordinates(int x, int y)
		{
			Rectangle layerBounds = GetLayerBounds();
			int localX = x - layerBounds.X;
			int localY = y - layerBounds.Y;
			return new Point(localX, localY);
		}
		VisualObjectAdornment GetAdornmentAt(int x, int y)
		{
			DXPoint adornmentPoint;
			return GetAdornmentAt(x, y, out adornmentPoint);
		}
		/// <summary>
		/// Returns the first adornment, in enumeration order, whose geometry bounds contain the
		/// layer-local point, and also returns the point relative to that adornment. For example,
		/// bounds at (5, 20) and point (10, 30) give adornmentPoint (5, 10). Only
		/// VisualObjectAdornment items can be hit, and the geometry is recalculated on every call.
		/// </summary>
		VisualObjectAdornment GetAdornmentAt(int x, int y, out DXPoint adornmentPoint)
		{
			adornmentPoint = DXPoint.Zero;
			foreach (var adornment in MouseSensitiveAdornments)
			{
				var visualObjectAdornment = adornment as VisualObjectAdornment;
				if (visualObjectAdornment == null)
					continue;

				var bounds = visualObjectAdornment.CalculateGeometry().Bounds.ConvertTo<Rectangle>();
				if (bounds.Contains(x, y))
				{
					adornmentPoint = new DXPoint(x - bounds.X, y - bounds.Y);
					return visualObjectAdornment;
				}
			}
			return null;
		}
		/// <summary>
		/// Repaints only the adornment's own bounds and does nothing when the adornment is null,
		/// has no geometry or has empty bounds.
		/// </summary>
		void Invalidate(VisualObjectAdornment adornment)
		{
			if (adornment == null)
				return;
			var geometry = adornment.CalculateGeometry();
			if (geometry == null) return;
			var bounds = geometry.Bounds;
			if (bounds.IsEmpty)
				return;
			base.Invalidate(bounds);
		}
		/// <summary>
		/// Every message handler requires the horizontal scrollbar as well as the pane; until the
		/// scan has found it, messages pass through untouched.
		/// </summary>
		MessageHandlingResult HandleWMButtonDown(IntPtr wparam, IntPtr lparam)
		{
			if (_VsEditPane.IsEmpty || _HorizontalScrollbar.IsEmpty)
				return MessageHandlingResult.DoDefault;
			Point localPoint = GetLocalCoordinates(lparam);
			if (OnMouseDown(localPoint.X, localPoint.Y))
				return MessageHandlingResult.CancelDefault;
			return MessageHandlingResult.DoDefault;
		}
		MessageHandlingResult HandleWMButtonDoubleClick(IntPtr wparam, IntPtr lparam)
		{
			if (_VsEditPane.IsEmpty || _HorizontalScrollbar.IsEmpty)
				return MessageHandlingResult.DoDefault;
			Point localPoint = GetLocalCoordinates(lparam);
			if (OnMouseDoubleClick(localPoint.X, localPoint.Y))
				return MessageHandlingResult.CancelDefault;
			return MessageHandlingResult.DoDefault;
		}
		MessageHandlingResult HandleWMMouseMove(IntPtr wparam, IntPtr lparam)
		{
			if (_VsEditPane.IsEmpty || _HorizontalScrollbar.IsEmpty)
				return MessageHandlingResult.DoDefault;
			Point localPoint = GetLocalCoordinates(lparam);
			if (OnMouseMove(localPoint.X, localPoint.Y))
				return MessageHandlingResult.CancelDefault;
			return MessageHandlingResult.DoDefault;
		}
		MessageHandlingResult HandleWMSetCursor(IntPtr lparam)
		{
			if (_VsEditPane.IsEmpty || _HorizontalScrollbar.IsEmpty)
				return MessageHandlingResult.DoDefault;
			// For WM_SETCURSOR, the low word of lParam is the hit-test code and the high word is
			// the mouse message that triggered it.
			HitTestCode hitTest = (HitTestCode)Logic.LO(lparam.ToInt32());
			WindowMessage mouseMessage = (WindowMessage)Logic.HI(lparam.ToInt32());
			if (OnSetCursor(hitTest, mouseMessage))
				return MessageHandlingResult.CancelDefault;
			return MessageHandlingResult.DoDefault;
		}
		void HandleWMMouseLeave()
		{
			if (_VsEditPane.IsEmpty || _HorizontalScrollbar.IsEmpty)
				return;
			OnMouseLeave();
		}
		/// <summary>
		/// Runs in the pre hook, before the pane processes the resize, so the child windows are
		/// looked up again against the new layout.
		/// </summary>
		void HandleWMSize()
		{
			_NeedRecalculateWindows = true;
			RecalculateChildWindowsIfNeeded();
		}
		/// <summary>
		/// Always reports a single left-button click with no wheel delta. MouseSensitiveAdornments
		/// yields only IMouseSensitive items, so every hit reaches the handler and returns true,
		/// which cancels the pane's default click.
		/// </summary>
		protected bool OnMouseDown(int x, int y)
		{
			VisualObjectAdornment adornment = GetAdornmentAt(x, y);
			if (adornment == null)
				return false;

			if (adornment is IMouseSensitive)
			{
				EditorMouseDownArgs.SetValues(null, MouseButtons.Left, 1, 0, x, y);
				((IMouseSensitive)adornment).OnMouseDown(EditorMouseDownArgs);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Built the same way as OnMouseDown, but calls the adornment's OnDoubleClick with the
		/// separate double-click argument object.
		/// </summary>
		protected bool OnMouseDoubleClick(int x, int y)
		{
			VisualObjectAdornment adornment = GetAdornmentAt(x, y);
			if (adornment == null)
				return false;

			if (adornment is IMouseSensitive)
			{
				EditorMouseDoubleClickArgs.SetValues(null, MouseButtons.Left, 1, 0, x, y);
				((IMouseSensitive)adornment).OnDoubleClick(EditorMouseDoubleClickArgs);
				return true;
			}
			return false;
		}
		protected bool OnMouseMove(int x, int y)
		{
			// A repeated move to the same point is skipped without new hit testing and handled as
			// the move before it was.
			if (x == _LastMouseMoveX && y == _LastMouseMoveY)
				return _LastMouseMoveHandled;
			// A new position re-arms mouse-leave tracking before hit testing, so leaving the pane
			// is reported even when nothing is hit.
			_LastMouseMoveX = x;
			_LastMouseMoveY = y;
			_LastMouseMoveHandled = false;
			_TrackMouseEventRequestArgs.Window = _VsEditPane;
			NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);

			DXPoint adornmentPoint;
			var adornment = GetAdornmentAt(x, y, out adornmentPoint);
			// Every hit is an IMouseSensitive adornment, so a hit always returns true here and
			// skips the hover bookkeeping below.
			if (adornment is IMouseSensitive)
			{
				EditorMouseMoveArgs.SetValues(null, MouseButtons.None, 0, 0, x, y);
				EditorMouseMoveArgs.ClientPoint = new DXPoint(x, y);
				((IMouseSensitive)adornment).OnMouseMove(EditorMouseMoveArgs);
				return _LastMouseMoveHandled = true;
			}

			// Only a move over empty space gets here, so adornment is null and this clears a
			// previously active adornment; if none was active, nothing happens.
			if (_ActiveAdornment == adornment)
				return false;

			ProcessAdornmentLeave(_ActiveAdornment);
			_ActiveAdornment = adornment;
			ProcessAdornmentEnter(_ActiveAdornment, adornmentPoint);

			return false;
		}
		/// <summary>
		/// The leave notification gets fresh arguments with no position, and the adornment is
		/// repainted whether or not it is mouse-sensitive.
		/// </summary>
		void ProcessAdornmentLeave(VisualObjectAdornment adornment)
		{
			if (adornment == null)
				return;
			var sensitiveAdornment = adornment as IMouseSensitive;
			if (sensitiveAdornment != null)
				sensitiveAdornment.OnMouseLeave(new EditorMouseEventArgs());
			Invalidate(adornment);
		}
		/// <summary>
		/// The client point passed on enter is relative to the adornment, as computed by
		/// GetAdornmentAt, not to the layer.
		/// </summary>
		void ProcessAdornmentEnter(VisualObjectAdornment adornment, DXPoint clientPoint)
		{
			if (adornment == null)
				return;
			var sensitiveAdornment = adornment as IMouseSensitive;
			if (sensitiveAdornment != null)
			{
				var args = new DevExpress.CodeRush.Core.EditorMouseEventArgs();
				args.ClientPoint = clientPoint;
				sensitiveAdornment.OnMouseEnter(args);
			}
			Invalidate(adornment);
		}
		/// <summary>
		/// Maps each platform cursor to the WinForms cursor of the same name; any unlisted value
		/// falls back to Arrow.
		/// </summary>
		System.Windows.Forms.Cursor ConvertCursor(DevExpress.ZenmeRix.Platform.Drawing.Cursor cursor)
		{
			switch (cursor)
			{
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.AppStarting: return System.Windows.Forms.Cursors.AppStarting;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.Hand: return System.Windows.Forms.Cursors.Hand;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.Arrow: return System.Windows.Forms.Cursors.Arrow;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.Cross: return System.Windows.Forms.Cursors.Cross;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.Default: return System.Windows.Forms.Cursors.Default;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.HSplit: return System.Windows.Forms.Cursors.HSplit;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.Help: return System.Windows.Forms.Cursors.Help;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.IBeam: return System.Windows.Forms.Cursors.IBeam;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.No: return System.Windows.Forms.Cursors.No;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.NoMove2D: return System.Windows.Forms.Cursors.NoMove2D;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.NoMoveHoriz: return System.Windows.Forms.Cursors.NoMoveHoriz;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.NoMoveVert: return System.Windows.Forms.Cursors.NoMoveVert;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.PanEast: return System.Windows.Forms.Cursors.PanEast;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.PanNE: return System.Windows.Forms.Cursors.PanNE;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.PanNorth: return System.Windows.Forms.Cursors.PanNorth;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.PanNW: return System.Windows.Forms.Cursors.PanNW;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.PanSE: return System.Windows.Forms.Cursors.PanSE;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.PanSouth: return System.Windows.Forms.Cursors.PanSouth;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.PanSW: return System.Windows.Forms.Cursors.PanSW;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.PanWest: return System.Windows.Forms.Cursors.PanWest;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.SizeAll: return System.Windows.Forms.Cursors.SizeAll;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.SizeNESW: return System.Windows.Forms.Cursors.SizeNESW;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.SizeNS: return System.Windows.Forms.Cursors.SizeNS;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.SizeNWSE: return System.Windows.Forms.Cursors.SizeNWSE;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.SizeWE: return System.Windows.Forms.Cursors.SizeWE;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.UpArrow: return System.Windows.Forms.Cursors.UpArrow;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.VSplit: return System.Windows.Forms.Cursors.VSplit;
				case DevExpress.ZenmeRix.Platform.Drawing.Cursor.WaitCursor: return System.Windows.Forms.Cursors.WaitCursor;
			}
			return System.Windows.Forms.Cursors.Arrow;
		}
		/// <summary>
		/// WM_SETCURSOR carries no position, so the current screen cursor position is converted to
		/// edit pane client coordinates and then to layer-local ones, the same space that mouse
		/// messages use. Every path returns false, so the pane's default cursor handling is never
		/// cancelled.
		/// </summary>
		protected bool OnSetCursor(HitTestCode code, WindowMessage message)
		{
			Point point = System.Windows.Forms.Cursor.Position;
			var adjustedPoint = (Point)NativeMethods.ScreenToClient(_VsEditPane, (POINT)point);
			Point localPoint = GetLocalCoordinates(adjustedPoint.X, adjustedPoint.Y);

			DXPoint adornmentPoint;
			var adornment = GetAdornmentAt(localPoint.X, localPoint.Y, out adornmentPoint);
			// The cursor is set, and leave and enter are sent, only when the adornment under the
			// pointer changes; staying over the same one does nothing here.
			if (_ActiveAdornment == adornment)
				return false;

			var sensitiveAdornment = adornment as IMouseSensitive;
			if (sensitiveAdornment != null)
				NativeMethods.SetCursor(ConvertCursor(sensitiveAdornment.Cursor).Handle);

			ProcessAdornmentLeave(_ActiveAdornment);
			_ActiveAdornment = adornment;
			ProcessAdornmentEnter(_ActiveAdornment, adornmentPoint);

			return false;
		}
		/// <summary>
		/// Called when the pointer leaves the edit pane, which clears the hover state so the next
		/// entry is reported as new.
		/// </summary>
		protected void OnMouseLeave()
		{
			ProcessAdornmentLeave(_ActiveAdornment);
			_ActiveAdornment = null;
		}
		/// <summary>
		/// Detaches both hook handlers so the subclassed pane stops calling into this closed layer,
		/// then lets the base class close.
		/// </summary>
		protected override void OnClosed()
		{
			_ActiveAdornment = null;
			if (_SubClass != null)
			{
				_SubClass.PreWindowProc -= ehSubClass_PreWindowProc;
				_SubClass.PostWindowProc -= ehSubClass_PostWindowProc;
				_SubClass = null;
			}
			base.OnClosed();
		}

		/// <summary>
		/// Called from the post hook after the pane has processed WM_SIZE, so an override sees the
		/// pane's new size already applied.
		/// </summary>
		protected virtual void HandlePostWMSize() { }
		
		#region Events

		/// <summary>
		/// Runs before the pane's own window procedure, and setting cancelDefault suppresses that
		/// procedure for the message. WM_MOUSELEAVE and WM_SIZE never cancel. Exceptions are logged
		/// and swallowed so they do not escape into the native message loop.
		/// </summary>
		void ehSubClass_PreWindowProc(IntPtr handle, WindowMessage message, IntPtr wparam, IntPtr lparam, ref IntPtr lresult, ref bool cancelDefault)
		{
			try
			{
				switch (message)
				{
					case WindowMessage.WM_LBUTTONDOWN:
						if (HandleWMButtonDown(wparam, lparam) == MessageHandlingResult.CancelDefault)
							cancelDefault = true;
						break;
					case WindowMessage.WM_LBUTTONDBLCLK:
						if (HandleWMButtonDoubleClick(wparam, lparam) == MessageHandlingResult.CancelDefault)
							cancelDefault = true;
						break;
					case WindowMessage.WM_SETCURSOR:
						if (HandleWMSetCursor(lparam) == MessageHandlingResult.CancelDefault)
							cancelDefault = true;
						break;
					case WindowMessage.WM_MOUSEMOVE:
						if (HandleWMMouseMove(wparam, lparam) == MessageHandlingResult.CancelDefault)
							cancelDefault = true;
						break;
					case WindowMessage.WM_MOUSELEAVE:
						HandleWMMouseLeave();
						break;

					case WindowMessage.WM_SIZE:
						HandleWMSize();
						break;
				}
			}
			catch (Exception e)
			{
				LogBase<Log>.SendException(e);
			}
		}
		/// <summary>
		/// Runs after the pane's window procedure; only WM_SIZE is acted on, with the same
		/// log-and-swallow handling of exceptions.
		/// </summary>
		void ehSubClass_PostWindowProc(IntPtr handle, WindowMessage message, IntPtr wparam, IntPtr lparam, ref IntPtr lresult)
		{
			try
			{
				switch (message)
				{
					case WindowMessage.WM_SIZE:
						HandlePostWMSize();
						break;
				}
			}
			catch (Exception e)
			{
				LogBase<Log>.SendException(e);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Created on first use and then kept for the layer's lifetime.
		/// </summary>
		protected internal EditorMouseEventArgs EditorMouseDownArgs
		{
			get
			{
				if (_EditorMouseDownArgs == null)
					_EditorMouseDownArgs = new EditorMouseEventArgs();
				return _EditorMouseDownArgs;
			}
		}

		protected internal EditorMouseEventArgs EditorMouseDoubleClickArgs
		{
			get
			{
				if (_EditorMouseDoubleClickArgs == null)
					_EditorMouseDoubleClickArgs = new EditorMouseEventArgs();
				return _EditorMouseDoubleClickArgs;
			}
		}

		protected internal EditorMouseEventArgs EditorMouseMoveArgs
		{
			get
			{
				if (_EditorMouseMoveArgs == null)
					_EditorMouseMoveArgs = new EditorMouseEventArgs();
				return _EditorMouseMoveArgs;
			}
		}

		protected HWND TextViewHandle { get { return _TextViewHandle; } }
		protected HWND VsEditPane { get { return _VsEditPane; } }
		protected HWND VerticalScrollbar { get { return _VerticalScrollbar; } }
		protected HWND HorizontalScrollbar { get { return _HorizontalScrollbar; } }
		protected HWND TextEditPane { get { return _TextEditPane; } }

		/// <summary>
		/// Lazily filters the holder's adornments to IMouseSensitive ones on each enumeration and
		/// yields nothing when there is no holder.
		/// </summary>
		public IEnumerable<IMouseSensitive> MouseSensitiveAdornments
		{
			get
			{
				if (Holder == null)
					yield break;

				foreach (var item in Holder.GetAllAdornments())
				{
					var mouseSensitive = item as IMouseSensitive;
					if (mouseSensitive == null)
						continue;

					yield return mouseSensitive;
				}
			}
		}

		#endregion
	}
}
