/*
 * Bridges one named adornments holder of a text view to a platform visual-object host and paints
 * that host with GDI. The holder is looked up lazily by Name, and once found, its Changed event
 * keeps the host in step with added and removed adornments. Render first seeds the host with the
 * adornments already in the holder, then draws the host on a surface from CreateDrawingContext;
 * derived layers override that, the painting bounds and a post-paint step. Invalidations raised by
 * visual objects come back through InvalidationListener to Invalidate. Close detaches the events
 * and drops the view, holder and host.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Gdi.Drawing;
using System.Linq;
using System;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Adornments;
using System.Collections;

namespace DevExpress.ZenmeRix.Gdi.TextViews {
	abstract class GdiLayerBase {
		TextView _TextView;
		/// <summary>
		/// Created lazily on first use of VisualObjectHost and dropped by Close; it holds the
		/// visual objects that Render draws.
		/// </summary>
		IVisualObjectHost _VisualObjectHost;
		IAdornmentsHolder _Holder;
		/// <summary>
		/// Handed to the visual-object host so its invalidation requests reach Invalidate on this
		/// layer.
		/// </summary>
		InvalidationListener _InvalidationListener;

		#region .ctor

		public GdiLayerBase(TextView view) {
			_TextView = view;
			_InvalidationListener = new InvalidationListener(this);
			// Removed again in Close; the handler ignores selection changes from any view but this
			// layer's own.
			EventNexus.SelectionChanged += ehSelectionChanged;
		}

		#endregion

		void CalcVisualObjectHost() {
			if (_VisualObjectHost != null) {
				return;
			}
			// Reading Holder here resolves the holder and attaches OnHolderChanged before the host
			// exists, so later holder changes reach the new host.
			IAdornmentsHolder holder = Holder;
			_VisualObjectHost = PlatformEngine.CreateVisualObjectHost(_InvalidationListener);
		}
		IAdornmentsHolder GetHolder(TextView textView) {
			return GetHolder(textView, Name);
		}
		IAdornmentsHolder GetHolder(TextView textView, string name) {
			if (textView == null)
				return null;
			AdornmentsHost host = textView.GetAdornmentsHost();
			if (host == null)
				return null;
			return host.FindHolder(name);
		}
		/// <summary>
		/// Works only while _Holder is still unset; once any path has resolved the holder, later
		/// calls return at once.
		/// </summary>
		void AddInitialAdornmentsInHolder() {
			if (_Holder != null) {
				return;
			}
			IAdornmentsHolder holder = Holder;
			if (holder == null) {
				return;
			}
			IEnumerable<TextViewAdornment> adornments = holder.GetAllAdornments();
			AddAdornments(adornments);
		}

		#region RangeIsVisible

		bool RangeIsVisible(TextView view, SourceRange range) {
			if (view == null) {
				return false;
			}
			if (range.IsEmpty) {
				return false;
			}
			range = range.LogicalRange;
			if (range.Start.Line > view.BottomLine) {
				return false;
			}
			if (range.End.Line < view.TopLine) {
				return false;
			}
			SourceRange viewRange = new SourceRange(view.TopLine, 1, view.BottomLine + 1, 1);
			if (!viewRange.Contains(range)) {
				return true;
			}
			return view.LineOffsetIsVisible(range.Start) && view.LineOffsetIsVisible(range.End);
		}
		#endregion

		/// <summary>
		/// Frames with a source range are tested by line range, or pass outright when they don't
		/// ask for the check; all others by their geometry against the view's pixel area.
		/// </summary>
		bool IsInView(TextView view, TextViewAdornment adornment) {
			if (view == null || adornment == null) {
				return false;
			}
			IElementFrameWithRange elementFrameWithRange = adornment.Binding as IElementFrameWithRange;
			if (elementFrameWithRange != null) {
				return !elementFrameWithRange.NeedChecksInView || RangeIsVisible(view, elementFrameWithRange.Range);
			}
			Rect geometry = adornment.CalculateGeometry().Bounds;
			Rect renderingArea = new Rect(0, 0, view.Width, view.Height);
			return renderingArea.IntersectsWith(geometry) || renderingArea.Contains(geometry);
		}

		IEnumerable<TextViewAdornment> GetAdornmentsInView(TextView view) {
			List<TextViewAdornment> adornmentsInView = new List<TextViewAdornment>();
			IAdornmentsHolder localHolder = Holder;
			if (view == null || localHolder == null) {
				return adornmentsInView;
			}
			foreach (TextViewAdornment adornment in localHolder.GetAllAdornments()) {
				if (IsInView(view, adornment)) {
					adornmentsInView.Add(adornment);
				}
			}
			return adornmentsInView;
		}
		void AddAdornmentsInView() {
			IEnumerable<TextViewAdornment> adornmentsInView = GetAdornmentsInView(_TextView);
			AddAdornments(adornmentsInView);
		}

		#region AddAdornments
		/// <summary>
		/// Adornments that are not visual objects, or are already in the host, are skipped, so
		/// repeated calls add nothing twice.
		/// </summary>
		void AddAdornments(IEnumerable<TextViewAdornment> adornments) {
			if (adornments == null) {
				return;
			}
			IVisualObjectHost localHost = VisualObjectHost;
			if (localHost == null) {
				return;
			}
			foreach (TextViewAdornment adornment in adornments) {
				IVisualObject visualControl = adornment as IVisualObject;
				if (visualControl == null) {
					continue;
				}
				if (localHost.Contains(visualControl)) {
					continue;
				}
				ILocationProvider location = adornment as ILocationProvider;
				// Without its own location source, the adornment is placed wherever its bound
				// frame's geometry puts it.
				if (location == null) {
					location = new ElementFrameLocationProvider(adornment.Binding);
				}
				localHost.Add(location, visualControl);
			}
		}
		#endregion

		#region RemoveAdornments
		void RemoveAdornments(IEnumerable<TextViewAdornment> adornments) {
			if (adornments == null) {
				return;
			}
			IVisualObjectHost localHost = VisualObjectHost;
			if (localHost == null) {
				return;
			}
			foreach (TextViewAdornment adornment in adornments) {
				IVisualObject visualControl = adornment as IVisualObject;
				if (visualControl == null) {
					continue;
				}
				localHost.Remove(visualControl);
				// Each visual is told it was removed only after the host has let it go.
				adornment.OnRemoveVisual();
			}
		}
		#endregion

		/// <summary>
		/// Rounds the origin down and the far edges up, so the invalidated integer rectangle
		/// covers the whole fractional one; for example, x -1.2 becomes -2 and 3.4 becomes 3.
		/// </summary>
		Rect Ceiling(Rect rect) {
			if (rect.IsEmpty)
				return rect;
			double x = rect.Location.X;
			double y = rect.Location.Y;
			if (x < 0)
				x = -Math.Ceiling(-x);
			else
				x = Math.Floor(x);
			if (y < 0)
				y = -Math.Ceiling(-y);
			else
				y = Math.Floor(y);
			return new Rect(x, y, Math.Ceiling(rect.Location.X + rect.Width) - x, Math.Ceiling(rect.Location.Y + rect.Height) - y);
		}

		void OnHolderChanged(object sender, DevExpress.CodeRush.Core.NamedDataDictionaryChangedEventArgs<DevExpress.ZenmeRix.Adornments.TextViewAdornment> args) {
			// Additions are applied before removals within one change notification.
			AddAdornments(args.AddedItems);
			RemoveAdornments(args.RemovedItems);
		}

		void ehSelectionChanged(SelectionChangedEventArgs ea) {
			if (ea.TextView == null || ea.TextView != _TextView) {
				return;
			}
			if (Holder != null) {
				Holder.UpdateSelection(_TextView);
			}
		}
		protected virtual void OnClosed() {

		}

		#region Properties
		IVisualObjectHost VisualObjectHost {
			get {
				if (_VisualObjectHost == null) {
					CalcVisualObjectHost();
				}
				return _VisualObjectHost;
			}
		}
		#endregion


		#region ILayer
		public void Invalidate(Rect bounds) {
			IGdiTextView textView = _TextView as IGdiTextView;
			if (textView == null) {
				return;
			}
			// The fractional bounds are widened to whole pixels before conversion, so no partly
			// covered pixel is left unpainted.
			System.Drawing.Rectangle region = Rect.ConvertTo<System.Drawing.Rectangle>(Ceiling(bounds));
			textView.Invalidate(region);
		}
		#endregion

		#region IDrawingLayer
		/// <summary>
		/// Seeds the host on first use, draws it within the painting bounds, runs the post-paint
		/// hook, then refreshes the holder's selection state for the painted view.
		/// </summary>
		public void Render(EditorPaintEventArgs e) {
			AddInitialAdornmentsInHolder();
			IVisualObjectHost localHost = VisualObjectHost;
			if (localHost == null) {
				return;
			}
			IDrawingSurface drawingSurface = PlatformEngine.CreateDrawingSurface<GdiDrawingSurfaceContext>(CreateDrawingContext(e));
			if (drawingSurface != null) {
				TextView localTextView = e.TextView;
				Rect paintingBounds = GetPaintingBounds(e);
				localHost.Render(drawingSurface, paintingBounds);
				MakePostpainting(e.Graphics, localHost);
				if (Holder != null) {
					Holder.UpdateSelection(localTextView);
				}
			}
		}
		protected virtual void MakePostpainting(System.Drawing.Graphics graphics, IVisualObjectHost visualObjectHost) {
		}

		protected virtual Rect GetPaintingBounds(EditorPaintEventArgs e) {
			return Rect.ConvertFrom(e.PaintRect);
		}
		protected virtual GdiDrawingSurfaceContext CreateDrawingContext(EditorPaintEventArgs e) {
			return new GdiDrawingSurfaceContext(e.Graphics, e.TextView as GdiTextView);
		}

		/// <summary>
		/// Rebuilds the host from scratch, keeping only adornments currently in view; later holder
		/// additions are still added regardless of visibility.
		/// </summary>
		public void RefreshVisuals() {
			IVisualObjectHost localHost = VisualObjectHost;
			if (localHost == null) {
				return;
			}
			localHost.Clear();
			AddAdornmentsInView();
		}

		public void ValidateClipRegion(EditorValidateClipRegionEventArgs validateClipRegionArgs) {
			if (validateClipRegionArgs == null) {
				return;
			}
			AddInitialAdornmentsInHolder();
			IVisualObjectHost localHost = VisualObjectHost;
			if (localHost == null) {
				return;
			}
			localHost.SetClipRegions(validateClipRegionArgs);
		}

		/// <summary>
		/// Order matters: adornments are removed while the host is still set, because clearing
		/// _VisualObjectHost first would let VisualObjectHost create a fresh host instead.
		/// </summary>
		public virtual void Close() {
			if (_Holder != null) {
				_Holder.Changed -= OnHolderChanged;
				RemoveAdornments(_Holder.GetAllAdornments());
				_Holder = null;
			}
			if (_VisualObjectHost != null) {
				_VisualObjectHost = null;
			}

			_TextView = null;
			_InvalidationListener = null;

			EventNexus.SelectionChanged -= ehSelectionChanged;

			OnClosed();
		}
		#endregion


		/// <summary>
		/// Resolves the holder on first access and subscribes to it once; a failed lookup is
		/// retried on each later access.
		/// </summary>
		protected IAdornmentsHolder Holder {
			get {
				if (_Holder == null) {
					_Holder = GetHolder(_TextView);
					if (_Holder != null) {
						_Holder.Changed += OnHolderChanged;
					}
				}
				return _Holder;
			}
		}
		/// <summary>
		/// Used both as the holder lookup key and as the key under which GdiLayerManager registers
		/// the layer.
		/// </summary>
		public abstract string Name { get; }
	}
}
