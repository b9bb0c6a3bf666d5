/*
 * Holds one property's value for a GdiDrawingVisual. SetInitialValue stores it silently, while
 * SetValue also invalidates the visual so the change is repainted.
 */
using DevExpress.ZenmeRix.Platform.Drawing;
using System;

namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
	internal class GdiPropertyValueProvider : IPropertyValueProvider {
		GdiDrawingVisual _VisualObject;
		object _Value;
		public GdiPropertyValueProvider( GdiDrawingVisual visualObject ) {
			_VisualObject = visualObject;
		}
		#region IPropertyValueProvider Members

		public object GetValue() {
			return _Value;
		}

		public void SetInitialValue( object value ) {
			_Value = value;
		}

		public void SetValue( object value ) {
			_Value = value;
			// A null visual skips the invalidation.
			if ( _VisualObject != null )
				_VisualObject.Invalidate();
		}

		public object Object {
			get { return _VisualObject; }
		}
		#endregion

	}
}
