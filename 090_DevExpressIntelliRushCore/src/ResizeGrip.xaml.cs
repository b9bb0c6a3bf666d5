/*
 * A WPF control that resizes a separate FrameworkElement, the one assigned to SizableContent, as
 * the user drags. Drag start saves the control's cursor and shows a diagonal resize cursor, and
 * drag completion restores it. Each drag delta passes to ProcessSizeChange, which adds the offsets
 * to the content's current size, clamps the result, writes Width and Height, then raises the
 * bubbling ContentResized event. Exceptions thrown while handling a delta are logged, not
 * rethrown.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.IntelliRush.Core {
	public partial class ResizeGrip : UserControl {
		public static readonly DependencyProperty SizableContentProperty = DependencyProperty.Register("SizableContent", typeof(FrameworkElement), typeof(ResizeGrip));
		public static readonly RoutedEvent ContentResizedEvent = EventManager.RegisterRoutedEvent("ContentResized", RoutingStrategy.Bubble, typeof(ContentResizedEventHandler), typeof(ResizeGrip));
		/// <summary>
		/// Lower bound for both dimensions, applied before the owner's constraints so a larger
		/// owner minimum still wins.
		/// </summary>
		const double minLength = 20d;
		/// <summary>
		/// Cursor in effect before the drag began, restored when the drag completes.
		/// </summary>
		private Cursor _cursor;

		public ResizeGrip() {
			InitializeComponent();
		}
		void OnResizeThumbDragStarted(object sender, DragStartedEventArgs e) {
			_cursor = Cursor;
			Cursor = Cursors.SizeNWSE;
		}
		void OnResizeThumbDragCompleted(object sender, DragCompletedEventArgs e) {
			Cursor = _cursor;
		}
		void OnResizeThumbDragDelta(object sender, DragDeltaEventArgs e) {
			try {
				ProcessSizeChange(e.HorizontalChange, e.VerticalChange);
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Per axis, the floor of 20 applies first, then the owner minimum if it is not negative,
		/// then the owner maximum only when it exceeds a non-negative minimum. Example: ActualWidth
		/// 100, change -90 gives 10, raised to 20, then to 50 if MinimumWidth is 50.
		/// </summary>
		internal void ProcessSizeChange(double horizontalChange, double verticalChange) {
			FrameworkElement content = SizableContent;
			if(content == null)
				return;
			object horizontalValue = content.ActualWidth + horizontalChange;
			object verticalValue = content.ActualHeight + verticalChange;
			IMinimumResizePropertiesOwner constraints = content as IMinimumResizePropertiesOwner;
			if((double)horizontalValue < minLength)
				horizontalValue = minLength;
			if(constraints != null) {
				if(((double)horizontalValue < constraints.MinimumWidth) && (constraints.MinimumWidth >= 0))
					horizontalValue = constraints.MinimumWidth;
				if(((double)horizontalValue > constraints.MaximumWidth) && (constraints.MaximumWidth > constraints.MinimumWidth && constraints.MinimumWidth >= 0))
					horizontalValue = constraints.MaximumWidth;
			}
			// Lowers the content's own MinWidth to the new value so layout does not hold the
			// element wider than the computed Width.
			if((content.MinWidth > 0) && ((double)horizontalValue < content.MinWidth))
				content.MinWidth = (double)horizontalValue;
			if((content.MaxWidth > 0) && ((double)horizontalValue > content.MaxWidth))
				content.MaxWidth = (double)horizontalValue;
			// Height goes through the same steps as width.
			if((double)verticalValue < minLength)
				verticalValue = minLength;
			if(constraints != null) {
				if(((double)verticalValue < constraints.MinimumHeight) && (constraints.MinimumHeight >= 0))
					verticalValue = constraints.MinimumHeight;
				if(((double)verticalValue > constraints.MaximumHeight) && (constraints.MaximumHeight > constraints.MinimumHeight && constraints.MinimumHeight >= 0))
					verticalValue = constraints.MaximumHeight;
			}
			if((content.MinHeight > 0) && ((double)verticalValue < content.MinHeight))
				content.MinHeight = (double)verticalValue;
			if((content.MaxHeight > 0) && ((double)verticalValue > content.MaxHeight))
				content.MaxHeight = (double)verticalValue;
			content.Width = (double)horizontalValue;
			content.Height = (double)verticalValue;
			// Raised only after both Width and Height are assigned.
			RaiseEvent(new RoutedEventArgs(ContentResizedEvent));
		}
		[Bindable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FrameworkElement SizableContent {
			get { return GetValue(SizableContentProperty) as FrameworkElement; }
			set { SetValue(SizableContentProperty, value); }
		}
		public event ContentResizedEventHandler ContentResized {
			add { AddHandler(ContentResizedEvent, value); }
			remove { RemoveHandler(ContentResizedEvent, value); }
		}
	}
}
