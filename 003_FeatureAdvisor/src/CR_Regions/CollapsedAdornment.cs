/*
 * Draws a collapsed region as a filled, outlined box holding the region name, and shows a code
 * preview when the mouse rests on it. Render and SetClipRegions both skip work unless the region
 * is collapsed in the view, and share CalculateBounds and GetPaintingRect so the painted and
 * clipped rectangles match. Mouse events drive two timers: the preview timer opens the preview
 * after the pointer settles, and the other timer closes it once the pointer has left both the
 * adornment and the preview form. Editor scrolling, window activation and Visual Studio
 * deactivation close the preview.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using EnvDTE;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments;

namespace CR_Regions
{
	public class CollapsedAdornment : TileVisual
	{
		/// <summary>
		/// Stays null when a null region is passed and is cleared on removal from the holder, which
		/// turns Render and SetClipRegions into no-ops.
		/// </summary>
		RegionDirective _Region;
		string _RegionName;
		Size _NameSize;
		string _FontName;
		double _FontSize;
		Color _TextColor;
		Color _LineColor;
		Color _FillColor;
		/// <summary>
		/// A non-null value means a preview is open; every close path goes through HideCodePreview,
		/// which resets it to null.
		/// </summary>
		FrmCodePreview _FrmCodePreview;
		DevExpress.CodeRush.Win32.Timer _Timer;
		DevExpress.CodeRush.Win32.Timer _PreviewTimer;
		/// <summary>
		/// Set and cleared by the mouse enter and leave handlers and read by both timer handlers to
		/// decide whether to show or keep the preview.
		/// </summary>
		bool _CursorInside;
		public CollapsedAdornment(IElementFrame binding, RegionDirective region, Size nameSize, RegionOptions options, CoreEventHub master)
			: base(binding, master, region)
		{
			if (region != null)
				_RegionName = region.Name;
			_NameSize = nameSize;
			_FontName = CodeRush.VSSettings.FontName;
			_FontSize = CodeRush.VSSettings.Font.Size;
			_TextColor = Color.ConvertFrom(options.CollapsedTextColor);
			_LineColor = Color.ConvertFrom(options.CollapsedLineColor);
			_FillColor = Color.ConvertFrom(options.CollapsedFillColor);
			_Region = region;
			this.Cursor = Cursor.Hand;
		}
		/// <summary>
		/// The box is never narrower than the name; for example, bounds 30 wide and a name 80 wide
		/// give 80.
		/// </summary>
		double GetWidth(ElementFrameGeometry geometry)
		{
			double width = geometry.Bounds.Width;
			if (width < _NameSize.Width)
				width = _NameSize.Width;
			return width;
		}
		void DrawBackground(IDrawingSurface context, ElementFrameGeometry geometry, double width)
		{
			if (context == null) return;
			Rect paintingRect = GetPaintingRect(geometry, width);
			context.DrawRectangle(_FillColor, _LineColor, paintingRect);
		}
		void DrawString(IDrawingSurface context, ElementFrameGeometry geometry, double width)
		{
			if (context == null) return;
			// Centers the name; with width 80, a name 80 by 14 and bounds 20 high, the offsets are
			// 0 and 3.
			double offsetX = (width - _NameSize.Width) / 2;
			double offsetY = (geometry.Bounds.Height - _NameSize.Height) / 2;
			Point point = geometry.StartRect.TopLeft.Offset(offsetX, offsetY);
			context.DrawString(_RegionName, _FontName, _FontSize, _TextColor, point, true);
		}
		void CalculateBounds(out ElementFrameGeometry geometry, out double width, bool bindToLocation)
		{
			geometry = CalculateGeometry();
			if (bindToLocation)
				geometry = geometry.ToLocation();
			width = GetWidth(geometry);
		}
		Rect GetPaintingRect(ElementFrameGeometry geometry, double width)
		{
			double height = geometry.StartRect.Height;
			return new Rect(geometry.StartRect.TopLeft, new Size(width, height));
		}
		void HideCodePreview()
		{
			if (_FrmCodePreview == null) return;
			_FrmCodePreview.Close();
			_FrmCodePreview = null;
		}
		void ShowCodePreview()
		{
			RegionDirective region = this.Object as RegionDirective;
			// The preview is placed one pixel below the adornment's bottom edge, converted to
			// screen coordinates, with X taken from the mouse pointer instead.
			System.Drawing.Point topLeft = this.CalculateGeometry().Bounds.BottomLeft.ConvertTo<System.Drawing.Point>();
			topLeft = base.TextView.GetHostElementPoint(topLeft);
			topLeft = base.TextView.ToScreenPoint(topLeft);
			topLeft.Offset(0, 1);
			topLeft.X = System.Windows.Forms.Cursor.Position.X;
			_FrmCodePreview = new FrmCodePreview();
			// Callers first check that Object is a RegionDirective, so the cast result is not null
			// here.
			_FrmCodePreview.ShowCodeHint(base.TextView, region.Range, topLeft, _LineColor.ConvertTo<System.Drawing.Color>());
		}
		void StopTimer()
		{
			if (_Timer == null) return;
			_Timer.Enabled = false;
			_Timer.Stop();
			_Timer.Tick -= new EventHandler(ehTimer_Elapsed);
			_Timer = null;
		}
		void StartTimer()
		{
			// Replacing an existing timer instead of reusing it also drops its Tick subscription,
			// so only one handler is ever attached.
			if (_Timer != null)
				StopTimer();
			// The hide check uses 400, twice the preview timer's 200.
			_Timer = new DevExpress.CodeRush.Win32.Timer(400);
			_Timer.Tick += new EventHandler(ehTimer_Elapsed);
			_Timer.Enabled = true;
		}
		void StopPreviewTimer()
		{
			if (_PreviewTimer == null) return;
			_PreviewTimer.Enabled = false;
			_PreviewTimer.Stop();
			_PreviewTimer.Tick -= new EventHandler(ehPreviewTimer_Elapsed);
			_PreviewTimer = null;
		}
		void StartPreviewTimer()
		{
			if (_PreviewTimer != null)
				StopPreviewTimer();
			_PreviewTimer = new DevExpress.CodeRush.Win32.Timer(200);
			_PreviewTimer.Start();
			_PreviewTimer.Tick += new EventHandler(ehPreviewTimer_Elapsed);
			_PreviewTimer.Enabled = true;
		}
		private void ehVisualStudioDeactivated()
		{
			HideCodePreview();
		}
		private void ehWindowActivated(Window gotFocusWindow, Window lostFocusWindow)
		{
			HideCodePreview();
		}
		private void ehEditorScrolled(EditorScrolledEventArgs ea)
		{
			HideCodePreview();
		}
		protected override void OnAddedToHolder(DevExpress.ZenmeRix.Adornments.AdornmentsHolder holder)
		{
			base.OnAddedToHolder(holder);
			// These subscriptions are undone in OnRemovedFromHolder; a newly created delegate
			// removes the earlier one because delegates with the same target and method compare
			// equal.
			EventNexus.VisualStudioDeactivated += new DefaultHandler(ehVisualStudioDeactivated);
			EventNexus.WindowActivated += new WindowActivatedHandler(ehWindowActivated);
			EventNexus.EditorScrolled += new EditorScrolledEventHandler(ehEditorScrolled);
		}
		protected override void OnRemovedFromHolder(DevExpress.ZenmeRix.Adornments.AdornmentsHolder holder)
		{
			EventNexus.VisualStudioDeactivated -= new DefaultHandler(ehVisualStudioDeactivated);
			EventNexus.WindowActivated -= new WindowActivatedHandler(ehWindowActivated);
			EventNexus.EditorScrolled -= new EditorScrolledEventHandler(ehEditorScrolled);
			_Region = null;
			base.OnRemovedFromHolder(holder);
		}
		public override void Render(IDrawingSurface context)
		{
			if (_Region == null) return;
			if (base.TextView == null) return;
			if (_Region.IsExpandedInView(base.TextView)) return;
			ElementFrameGeometry geometry = null;
			double width = 0;
			// Painting binds the geometry to its location, while SetClipRegions uses the unbound
			// geometry.
			CalculateBounds(out geometry, out width, true);
			DrawBackground(context, geometry, width);
			DrawString(context, geometry, width);
		}
		public override void OnMouseEnter(EditorMouseEventArgs ea)
		{
			base.OnMouseEnter(ea);
			_CursorInside = true;
			if (!(this.Object is RegionDirective)) return;
			if (_FrmCodePreview != null) return;
			IGdiTextView textView = base.TextView as IGdiTextView;
			if (textView != null) return;
			// A pending hide is cancelled so that re-entering keeps the current state.
			StopTimer();
			StartPreviewTimer();
			ea.Cancel = true;
		}
		public override void OnMouseLeave(EditorMouseEventArgs ea)
		{
			base.OnMouseLeave(ea);
			StopPreviewTimer();
			StopTimer();
			// The hide timer only runs while a preview is open, giving the pointer time to move
			// onto the preview form.
			if (_FrmCodePreview != null)
				StartTimer();
			ea.Cancel = true;
			_CursorInside = false;
		}
		public override void OnRemoveVisual()
		{
			base.OnRemoveVisual();
			// Closes the preview and stops both timers so no tick fires after the visual is
			// removed.
			HideCodePreview();
			StopPreviewTimer();
			StopTimer();
		}
		public override void OnDoubleClick(EditorMouseEventArgs ea)
		{
			HideCodePreview();
			base.OnDoubleClick(ea);
		}
		public override void OnMouseMove(EditorMouseEventArgs ea)
		{
			base.OnMouseMove(ea);
			// Restarting the running preview timer on each move delays the preview until the
			// pointer stops moving.
			if (_PreviewTimer != null)
				StartPreviewTimer();
		}
		public override void SetClipRegions(IClipRegionValidator validator)
		{
			if (_Region == null) return;
			if (base.TextView == null) return;
			if (_Region.IsExpandedInView(base.TextView)) return;
			ElementFrameGeometry geometry = null;
			double width = 0;
			CalculateBounds(out geometry, out width, false);
			Rect paintingRect = GetPaintingRect(geometry, width);
			validator.ValidateRectangle(paintingRect);
		}
		void ehTimer_Elapsed(object sender, EventArgs e)
		{
			try
			{
				// The timer keeps ticking, so the check repeats until the preview is hidden.
				_Timer.Reset();
				if (_CursorInside) return;
				// The preview stays open while the pointer is over the adornment or inside a
				// visible preview form.
				if (_FrmCodePreview != null && _FrmCodePreview.Visible && _FrmCodePreview.CursorInside) return;
				HideCodePreview();
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}
		void ehPreviewTimer_Elapsed(object sender, EventArgs e)
		{
			try
			{
				_PreviewTimer.Reset();
				if (!(this.Object is RegionDirective)) return;
				if (_FrmCodePreview != null) return;
				if (!_CursorInside) return;
				// Stopping the timer before showing keeps the preview from being opened twice.
				StopPreviewTimer();
				ShowCodePreview();
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}
	}
}
