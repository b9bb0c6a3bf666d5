/*
 * Turns the adornments of a holder found by the layer's Name into WPF visuals on a Visual Studio
 * text view. The constructor subscribes to the view's layout, zoom, selection and load events.
 * Layout changes and loading call Repaint, which creates visuals for in-view adornments that the
 * manager's adornment map does not yet record. The holder and visualizer are fetched lazily on
 * first use and hooked to their Changed and AdornmentRemoved events, so holder changes add and
 * remove visuals incrementally. Close removes these subscriptions and releases the manager, after
 * which View returns null.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.ZenmeRix.MefComponents {
	using DevExpress.CodeRush.Diagnostics.General;
	using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
	using Rect = System.Windows.Rect;
	public abstract class WPFLayerBase {
		WpfTextViewExtensionManager _Manager;
		IAdornmentsHolder _Holder;
		IAdornmentVisualizer _Visualizer;
		public WPFLayerBase(WpfTextViewExtensionManager manager) {
			_Manager = manager;
			var view = manager.WpfView;
			view.LayoutChanged += OnLayoutChanged;
			view.ZoomLevelChanged += OnZoomLevelChanged;
			if(view.Selection != null)
				view.Selection.SelectionChanged += OnSelectionChanged;
			if(view.VisualElement != null) {
				view.VisualElement.Loaded += VisualElement_Loaded;
			}
		}
		/// <summary>
		/// Looked up by Name and cached. Because the field stays null on failure, a null result is
		/// looked up again on the next read.
		/// </summary>
		protected IAdornmentsHolder Holder {
			get {
				if(_Holder == null) {
					_Holder = GetHolder(_Manager);
					if(_Holder != null) {
						_Holder.Changed += OnHolderChanged;
					}
				}
				return _Holder;
			}
		}
		bool IsViewPresentationSourceValid() {
			return TextViewServices.HasValidVisual(View);
		}
		IAdornmentsHolder GetHolder(WpfTextViewExtensionManager manager) {
			if(manager == null)
				return null;
			TextView textView = manager.View;
			if(textView == null)
				return null;
			AdornmentsHost adornmentHost = textView.GetAdornmentsHost();
			if(adornmentHost == null)
				return null;
			return adornmentHost.FindHolder(Name);
		}
		/// <summary>
		/// Keeps only adornments that pass IsInView and have no registered visual, so repeated
		/// repaints do not duplicate visuals.
		/// </summary>
		IEnumerable<TextViewAdornment> GetAdornmentsToAdd(IWpfTextView view, IEnumerable<TextViewAdornment> adornments) {
			List<TextViewAdornment> replacedAdornments = new List<TextViewAdornment>();
			foreach(var adornment in adornments) {
				if(IsInView(view, adornment))
					if(!HasVisual(adornment)) {
						replacedAdornments.Add(adornment);
					}
			}
			return replacedAdornments;
		}
		/// <summary>
		/// Adds the viewport's left and top to the geometry location: location (10, 20) with the
		/// viewport at (0, 300) gives (10, 320).
		/// </summary>
		protected virtual Point GetVisualLocation(IWpfTextView view, ElementFrameGeometry geometry) {
			Point location = geometry.Location;
			double left = view.ViewportLeft;
			double top = view.ViewportTop;
			double x = left + location.X;
			double y = top + location.Y;
			return new Point(x, y); ;
		}
		/// <summary>
		/// Positions the visual through Canvas attached properties. When the visual is itself a
		/// Canvas, it is also sized to the geometry bounds.
		/// </summary>
		protected virtual void SetVisualLocation(IWpfTextView view, TextViewAdornment adornment, UIElement visual) {
			if(adornment == null) {
				return;
			}
			ElementFrameGeometry geometry = adornment.CalculateGeometry();
			Point location = GetVisualLocation(view, geometry);
			Canvas.SetLeft(visual, location.X);
			Canvas.SetTop(visual, location.Y);
			var canvas = visual as Canvas;
			if(canvas == null) {
				return;
			}
			canvas.Height = geometry.Bounds.Height;
			canvas.Width = geometry.Bounds.Width;
		}
		/// <summary>
		/// Accepts a SpanCodeBinding given directly or exposed as the frame's base frame; only one
		/// level is unwrapped.
		/// </summary>
		SpanCodeBinding GetSpanCodeBinding(TextViewAdornment adornment) {
			if(adornment == null) {
				return null;
			}
			IElementFrame frame = adornment.Binding;
			if(frame == null) {
				return null;
			}
			var result = frame as SpanCodeBinding;
			if(result != null) {
				return result;
			}
			IElementFrame baseFrame = frame.GetBaseFrame();
			if(baseFrame == null) {
				return null;
			}
			return baseFrame as SpanCodeBinding;
		}
		/// <summary>
		/// Span-bound adornments are added text-relative with their current snapshot span. All
		/// others are added viewport-relative with no span.
		/// </summary>
		void AddAdornment(IAdornmentVisualizer visualizer, TextViewAdornment adornment) {
			var spanBinding = GetSpanCodeBinding(adornment);
			if(spanBinding == null) {
				AddAdornment(visualizer, AdornmentPositioningBehavior.ViewportRelative, null, adornment);
				return;
			}
			AddAdornment(visualizer, AdornmentPositioningBehavior.TextRelative, spanBinding.SnapshotSpan, adornment);
		}
		void AddAdornment(IAdornmentVisualizer visualizer, AdornmentPositioningBehavior behavior, SnapshotSpan? snapshotSpan, TextViewAdornment adornment) {
			UIElement visual = GetVisual(View, adornment);
			if(visualizer == null || visual == null) {
				return;
			}
			SetVisualLocation(View, adornment, visual);
			// The visual is recorded in the map only when the visualizer accepts it, so a rejected
			// adornment is tried again on the next repaint.
			if(visualizer.AddAdornment(behavior, snapshotSpan, adornment, visual)) {
				RegisterVisual(adornment, visual);
			}
		}
		/// <summary>
		/// Runs when the visualizer removes an adornment. It clears the map entry so the adornment
		/// can receive a new visual later.
		/// </summary>
		void Visualizer_AdornmentRemoved(AdornmentBase adornment, UIElement visual) {
			if(adornment == null) {
				return;
			}
			adornment.OnRemoveVisual();
			UnRegisterVisual(adornment);
		}
		/// <summary>
		/// Rejects ranges that lie wholly below the bottom line or above the top line. A range
		/// inside the visible lines passes only if its start or end offset is visible, while a
		/// range reaching beyond them passes. For example, with top 10 and bottom 40, range 12–15
		/// needs a visible endpoint, but range 5–50 passes.
		/// </summary>
		bool CheckIsInView(IWpfTextView view, SourceRange range) {
			TextView textView = TextViewServices.GetZenmeRixTextView(view);
			if(textView == null) {
				return false;
			}
			range = range.LogicalRange;
			if(range.Start.Line > textView.BottomLine) {
				return false;
			}
			if(range.End.Line < textView.TopLine) {
				return false;
			}
			SourceRange maxVisibleRange = new SourceRange(textView.TopLine, 1, textView.BottomLine + 1, 1);
			bool oneLineVisibility = !maxVisibleRange.Contains(range) || (textView.LineOffsetIsVisible(range.Start) || textView.LineOffsetIsVisible(range.End));
			return oneLineVisibility;
		}
		/// <summary>
		/// Bindings with a range use the line-based check unless NeedChecksInView is false. Other
		/// adornments compare their geometry bounds with a viewport-sized rectangle at the origin.
		/// </summary>
		protected virtual bool IsInView(IWpfTextView view, TextViewAdornment adornment) {
			if(adornment.Binding is IElementFrameWithRange) {
				var binding = adornment.Binding as IElementFrameWithRange;
				if(!binding.NeedChecksInView)
					return true;
				else
					return CheckIsInView(view, binding.Range);
			}
			var bounds = adornment.CalculateGeometry().Bounds;
			Rect rect1 = new Rect(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
			Rect rect2 = new Rect(0, 0, view.ViewportWidth, view.ViewportHeight);
			return rect2.IntersectsWith(rect1) || rect2.Contains(rect1);
		}
		protected bool HasVisual(AdornmentBase adornment) {
			return _Manager.GetAdornmentsMap().HasVisual(adornment);
		}
		void RegisterVisual(AdornmentBase adornment, UIElement visual) {
			_Manager.GetAdornmentsMap().Add(adornment, visual);
		}
		void UnRegisterVisual(AdornmentBase adornment) {
			_Manager.GetAdornmentsMap().Remove(adornment);
		}
		/// <summary>
		/// Without a holder there is nothing to show, so the repaint does nothing.
		/// </summary>
		void AddAdornments() {
			var holder = Holder;
			if(holder == null) {
				return;
			}
			var adornments = holder.GetAllAdornments();
			AddAdornments(adornments);
		}
		void AddAdornments(IEnumerable<TextViewAdornment> adornments) {
			IWpfTextView view = View;
			IAdornmentVisualizer visualizer = Visualizer;
			if(visualizer == null || view == null) {
				return;
			}
			foreach(TextViewAdornment adornment in GetAdornmentsToAdd(view, adornments)) {
				AddAdornment(visualizer, adornment);
			}
		}
		protected void RemoveAdornments(IEnumerable<AdornmentBase> adornments) {
			IAdornmentVisualizer visualizer = Visualizer;
			IWpfTextView view = View;
			if(visualizer == null || view == null) {
				return;
			}
			visualizer.RemoveAdornments(adornments);
		}
		bool NeedToRepaint(TextViewLayoutChangedEventArgs e) {
			ViewState oldState = e.OldViewState;
			ViewState newState = e.NewViewState;
			bool scrolledOrResized = (oldState.ViewportLeft != newState.ViewportLeft ||
				oldState.ViewportRight != newState.ViewportRight ||
				oldState.ViewportTop != newState.ViewportTop ||
				oldState.ViewportBottom != newState.ViewportBottom);
			return scrolledOrResized;
		}
		/// <summary>
		/// A new factory is created on every call.
		/// </summary>
		protected virtual UIElement GetVisual(IWpfTextView view, TextViewAdornment adornment) {
			AdornmentVisualFactory factory = new AdornmentVisualFactory();
			return factory.CreateVisual(view, adornment);
		}
		protected virtual void OnZoomLevelChanged(object sender, ZoomLevelChangedEventArgs e) {
		}
		/// <summary>
		/// Ignored until CodeRush reports it is loaded. Repaint exceptions are logged instead of
		/// propagating out of the WPF event.
		/// </summary>
		void VisualElement_Loaded(object sender, RoutedEventArgs e) {
			if(!DevExpress.CodeRush.Core.CodeRush.IsLoaded)
				return;
			try {
				Repaint();
			} catch(Exception exception) {
				Log.SendException(exception);
			}
		}
		/// <summary>
		/// Same guard and logging as on load, so each layout change re-runs the add pass for newly
		/// visible adornments.
		/// </summary>
		protected virtual void OnLayoutChanged(object sender, TextViewLayoutChangedEventArgs e) {
			if(!DevExpress.CodeRush.Core.CodeRush.IsLoaded)
				return;
			try {
				Repaint();
			} catch(Exception exception) {
				Log.SendException(exception);
			}
		}
		/// <summary>
		/// Added items are shown only when the view's snapshot version equals the buffer's current
		/// version and the view has a valid presentation source. A missing snapshot counts as
		/// version -1 and blocks adding. Skipped items are picked up by a later Repaint from the
		/// holder, and removals always proceed.
		/// </summary>
		protected virtual void OnHolderChanged(object sender, NamedDataDictionaryChangedEventArgs<TextViewAdornment> args) {
			if(View == null)
				return;
			var visualSnapshot = View.TextSnapshot;
			var bufferSnapshot = View.TextBuffer.CurrentSnapshot;
			var visualSnapshotVersion = visualSnapshot != null ? visualSnapshot.Version.VersionNumber : -1;
			var bufferSnapshotVersion = bufferSnapshot != null ? bufferSnapshot.Version.VersionNumber : -1;
			if(visualSnapshotVersion >= 0 && visualSnapshotVersion == bufferSnapshotVersion && IsViewPresentationSourceValid()) {
				AddAdornments(args.AddedItems);
			}
			RemoveAdornments(args.RemovedItems);
		}
		/// <summary>
		/// Forwards the selection change to the holder together with the matching text view, and
		/// does nothing if any link is missing.
		/// </summary>
		protected virtual void OnSelectionChanged(object sender, EventArgs e) {
			var holder = Holder;
			if(holder == null) {
				return;
			}
			if(View == null) {
				return;
			}
			TextView textView = TextViewServices.GetZenmeRixTextView(View);
			if(textView == null) {
				return;
			}
			holder.UpdateSelection(textView);
		}
		public abstract string Name { get; }
		/// <summary>
		/// RemoveAllAdornments runs before the AdornmentRemoved handler is detached, so any removal
		/// events it raises still reach the handler and clear the map.
		/// </summary>
		public virtual void Close() {
			if(_Holder != null) {
				_Holder.Changed -= OnHolderChanged;
				_Holder = null;
			}
			if(_Visualizer != null) {
				_Visualizer.RemoveAllAdornments();
				_Visualizer.AdornmentRemoved -= Visualizer_AdornmentRemoved;
				_Visualizer = null;
			}
			if(_Manager != null) {
				var view = _Manager.WpfView;
				if(view != null) {
					view.LayoutChanged -= OnLayoutChanged;
                    view.ZoomLevelChanged -= OnZoomLevelChanged;
					if(view.Selection != null)
						view.Selection.SelectionChanged -= OnSelectionChanged;
					if(view.VisualElement != null) {
						view.VisualElement.Loaded -= VisualElement_Loaded;
					}
				}
				_Manager = null;
			}
		}
		protected abstract IAdornmentVisualizer GetVisualizer();
		/// <summary>
		/// Does nothing until the view has a valid visual.
		/// </summary>
		public void Repaint() {			
			if(IsViewPresentationSourceValid()) {
				AddAdornments();
			}
		}
		public IWpfTextView View {
			get { return _Manager == null ? null : _Manager.WpfView; }
		}
		/// <summary>
		/// Created lazily by GetVisualizer and subscribed once. A null result is requested again on
		/// each read.
		/// </summary>
		public IAdornmentVisualizer Visualizer {
			get {
				if(_Visualizer == null) {
					_Visualizer = GetVisualizer();
					if(_Visualizer != null) {
						_Visualizer.AdornmentRemoved += Visualizer_AdornmentRemoved;
					}
				}
				return _Visualizer;
			}
		}
		protected WpfTextViewExtensionManager Manager { get { return _Manager; } }
    }
}
