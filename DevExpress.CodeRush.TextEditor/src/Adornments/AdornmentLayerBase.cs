using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.TextEditor.Events;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>
	/// A named adornment layer of a view: what its holder gets is shown through the visualizer the IDE
	/// integration makes, placed on the rectangles of its frame as its model asks (alignment, size,
	/// the part of the line), and moved off the items it collides with. Each layout of the view places
	/// the visuals again, and shows again those the editor dropped while they are still in view.
	/// </summary>
	public abstract class AdornmentLayerBase {
		readonly AdornmentsHolder holder = new AdornmentsHolder();
		readonly IReadOnlyList<ICollisionDetector> collisionDetectors;
		readonly TextViewAdornmentMap ownMap = new TextViewAdornmentMap();
		IAdornmentVisualizer visualizer;
		bool visualizerCreated;
		bool closed;

		protected AdornmentLayerBase(IEnumerable<ICollisionDetector> collisionDetectors, ITextView textView, string name) {
			this.collisionDetectors = (collisionDetectors ?? Enumerable.Empty<ICollisionDetector>()).ToArray();
			TextView = textView;
			Name = name;
			holder.AdornmentAdded += Holder_AdornmentAdded;
			holder.AdornmentRemoved += Holder_AdornmentRemoved;
		}

		public ITextView TextView { get; }
		public string Name { get; }
		public IAdornmentsHolder Holder => holder;
		public IAdornmentVisualizer Visualizer {
			get {
				if (!visualizerCreated && !closed) {
					visualizerCreated = true;
					visualizer = CreateVisualizer();
					if (visualizer != null) {
						visualizer.LayoutUpdated += Visualizer_LayoutUpdated;
						visualizer.AdornmentRemoved += Visualizer_AdornmentRemoved;
					}
				}
				return visualizer;
			}
		}
		protected abstract IAdornmentVisualizer CreateVisualizer();
		protected abstract FrameworkElement VisualElement { get; }

		TextViewAdornmentMap Map => AdornmentServices.Instance?.TextViewAdornmentServices?.GetAdornmentsMap(TextView) ?? ownMap;

		public void Close() {
			if (closed)
				return;
			holder.Clear();
			closed = true;
			if (visualizer != null) {
				visualizer.LayoutUpdated -= Visualizer_LayoutUpdated;
				visualizer.AdornmentRemoved -= Visualizer_AdornmentRemoved;
				visualizer.RemoveAllAdornments();
			}
			holder.AdornmentAdded -= Holder_AdornmentAdded;
			holder.AdornmentRemoved -= Holder_AdornmentRemoved;
		}

		void Holder_AdornmentAdded(object sender, TextViewAdornmentEventArgs e) {
			ShowAdornment(e.Adornment);
		}
		void Holder_AdornmentRemoved(object sender, TextViewAdornmentEventArgs e) {
			HideAdornment(e.Adornment);
		}
		void Visualizer_AdornmentRemoved(object sender, AdornmentRemovedEventArgs e) {
			// The editor removed the visual (its line was formatted again); the adornment stays in
			// the holder and is shown again on the next layout.
			TextViewAdornmentMap map = Map;
			if (e.Adornment != null && map.GetVisual(e.Adornment) == e.Visual) {
				map.Remove(e.Adornment);
				OnPlaced(e.Adornment, null);
			}
		}
		void Visualizer_LayoutUpdated(object sender, TextViewEventArgs e) {
			try {
				UpdateLayout();
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>Places the shown visuals again, and shows those that are missing and in view.</summary>
		public void UpdateLayout() {
			if (closed || TextView == null || TextView.IsClosed || VisualElement == null)
				return;
			TextViewCached viewCached = null;
			foreach (TextViewAdornment adornment in holder.GetAllAdornments()) {
				UIElement visual = Map.GetVisual(adornment);
				if (visual != null) {
					Place(adornment, visual);
					continue;
				}
				if (viewCached == null)
					viewCached = new TextViewCached(TextView);
				if (adornment.Binding == null || adornment.Binding.IsInView(viewCached))
					ShowAdornment(adornment);
			}
		}

		void ShowAdornment(TextViewAdornment adornment) {
			IAdornmentVisualizer adornmentVisualizer = Visualizer;
			if (adornmentVisualizer == null || adornment?.Model == null || Map.GetVisual(adornment) != null)
				return;
			FrameworkElement visual = adornment.Model.CreateVisualElement(TextView, adornment);
			if (visual == null)
				return;
			Place(adornment, visual);
			if (adornmentVisualizer.AddAdornment(adornment, visual))
				Map.SetVisual(adornment, visual);
			else
				OnPlaced(adornment, null);
		}
		void HideAdornment(TextViewAdornment adornment) {
			TextViewAdornmentMap map = Map;
			bool shown = map.GetVisual(adornment) != null;
			map.Remove(adornment);
			OnPlaced(adornment, null);
			if (shown)
				visualizer?.RemoveAdornment(adornment);
		}

		void Place(TextViewAdornment adornment, UIElement visual) {
			if (adornment.Model is IHaveCustomLocation)
				return;
			Rect? bounds = CalculateBounds(adornment);
			if (bounds == null) {
				visual.Visibility = Visibility.Collapsed;
				OnPlaced(adornment, null);
				return;
			}
			Rect rect = ResolveCollisions(adornment, bounds.Value);
			visual.Visibility = Visibility.Visible;
			Canvas.SetLeft(visual, rect.Left);
			Canvas.SetTop(visual, rect.Top);
			FrameworkElement element = visual as FrameworkElement;
			if (element != null) {
				element.Width = Math.Max(0, rect.Width);
				element.Height = Math.Max(0, rect.Height);
			}
			OnPlaced(adornment, rect);
		}
		void OnPlaced(TextViewAdornment adornment, Rect? bounds) {
			foreach (ICollisionDetector detector in collisionDetectors)
				detector.OnPlaced(adornment, bounds);
		}

		/// <summary>
		/// The rectangle of an adornment's visual: the rectangle its span covers, widened to the part
		/// of the line its geometry names, sized by its model and aligned in it. Null when the span
		/// isn't laid out in the view.
		/// </summary>
		protected virtual Rect? CalculateBounds(TextViewAdornment adornment) {
			TextSpanFrameGeometry geometry = adornment.CalculateGeometry();
			if (geometry == null || geometry.IsZero)
				return null;
			Rect span = geometry.Bounds;
			Rect line = span;
			TextLineGeometryKind kind = (adornment.Model as IAlignedWithLine)?.Geometry ?? TextLineGeometryKind.TextLine;
			switch (kind) {
				case TextLineGeometryKind.FullLine:
				case TextLineGeometryKind.DocumentLine:
				case TextLineGeometryKind.ShowAllTextLinesFullLine:
					line = new Rect(0, span.Top, Math.Max(TextView.Width, span.Right), span.Height);
					break;
				case TextLineGeometryKind.LineEnd:
				case TextLineGeometryKind.AfterText:
					line = new Rect(geometry.EndRect.Right + geometry.Offset.X, span.Top, Math.Max(0, TextView.Width - geometry.EndRect.Right - geometry.Offset.X), span.Height);
					break;
				case TextLineGeometryKind.NextLine:
					line = new Rect(span.Left, span.Bottom, span.Width, TextView.LineHeight);
					break;
				case TextLineGeometryKind.ExpandToTextMargin:
					line = new Rect(0, span.Top, Math.Max(0, span.Left), span.Height);
					break;
			}
			double width = (adornment.Model as IHaveWidth)?.CalculateWidth(TextView) ?? line.Width;
			double height = (adornment.Model as IHaveHeight)?.CalculateHeight(TextView) ?? line.Height;
			IAligned aligned = adornment.Model as IAligned;
			HorizontalAlignment horizontal = aligned?.HorizontalAlignment ?? HorizontalAlignment.Stretch;
			VerticalAlignment vertical = aligned?.VerticalAlignment ?? VerticalAlignment.Stretch;
			if (horizontal == HorizontalAlignment.Stretch && !(adornment.Model is IHaveWidth))
				width = line.Width;
			if (vertical == VerticalAlignment.Stretch && !(adornment.Model is IHaveHeight))
				height = line.Height;
			double left = line.Left;
			if (horizontal == HorizontalAlignment.Right)
				left = line.Right - width;
			else if (horizontal == HorizontalAlignment.Center)
				left = line.Left + (line.Width - width) / 2;
			double top = line.Top;
			if (vertical == VerticalAlignment.Bottom)
				top = line.Bottom - height;
			else if (vertical == VerticalAlignment.Center)
				top = line.Top + (line.Height - height) / 2;
			return new Rect(left, top, Math.Max(0, width), Math.Max(0, height));
		}

		/// <summary>
		/// Moves (or, for ShrinkHolder, shrinks) a visual that reserves space until it overlaps none of
		/// the items it collides with; a few passes at most.
		/// </summary>
		Rect ResolveCollisions(TextViewAdornment adornment, Rect rect) {
			IReserveSpace reserveSpace = adornment.Model as IReserveSpace;
			if (reserveSpace?.CollidingItems == null || reserveSpace.Strategy == ResolveCollisionStrategy.Color)
				return rect;
			ICollisionDetector[] detectors = collisionDetectors.Where(d => reserveSpace.CollidingItems.Contains(d.ItemName)).ToArray();
			for (int pass = 0; pass < 8; pass++) {
				Rect current = rect;
				Rect? obstacle = detectors.SelectMany(d => d.GetOccupiedRects(adornment)).Where(r => r.IntersectsWith(current) && r.Width > 0 && r.Height > 0).Cast<Rect?>().FirstOrDefault();
				if (obstacle == null)
					break;
				rect = GiveWay(rect, obstacle.Value, reserveSpace);
			}
			return rect;
		}
		static Rect GiveWay(Rect rect, Rect obstacle, IReserveSpace reserveSpace) {
			bool shrink = reserveSpace.Strategy == ResolveCollisionStrategy.ShrinkHolder;
			switch (reserveSpace.LocationMove) {
				case Direction.Left:
					if (shrink)
						return new Rect(rect.Left, rect.Top, Math.Max(0, obstacle.Left - rect.Left), rect.Height);
					return new Rect(obstacle.Left - rect.Width, rect.Top, rect.Width, rect.Height);
				case Direction.Right:
					if (shrink)
						return new Rect(obstacle.Right, rect.Top, Math.Max(0, rect.Right - obstacle.Right), rect.Height);
					return new Rect(obstacle.Right, rect.Top, rect.Width, rect.Height);
				case Direction.Up:
					if (shrink)
						return new Rect(rect.Left, rect.Top, rect.Width, Math.Max(0, obstacle.Top - rect.Top));
					return new Rect(rect.Left, obstacle.Top - rect.Height, rect.Width, rect.Height);
				default:
					if (shrink)
						return new Rect(rect.Left, obstacle.Bottom, rect.Width, Math.Max(0, rect.Bottom - obstacle.Bottom));
					return new Rect(rect.Left, obstacle.Bottom, rect.Width, rect.Height);
			}
		}
	}
}
