/*
 * Bridges the platform's Property values to a WPF dependency property: the provider reads the
 * property and converts it through PlatformEngine.Convert, and writes by converting back with
 * ConvertBack before setting it. Register attaches one such provider to a Property, and
 * WpfRectConverter converts rectangles between WPF Rect and the platform Rect via WpfUtils.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.Platform.Drawing;
using System.Windows;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing {
	class WpfPropertyValueProvider<TWpfType>: IPropertyValueProvider {
		DependencyObject _Object;
		DependencyProperty _DependencyProperty;

		public WpfPropertyValueProvider(DependencyObject obj, DependencyProperty property) {
			this._Object = obj;
			this._DependencyProperty = property;
		}

		public static WpfPropertyValueProvider<TWpfType> Create(DependencyObject obj, DependencyProperty property) {
			return new WpfPropertyValueProvider<TWpfType>(obj, property);
		}
		public static void Register(Property property, DependencyObject obj, DependencyProperty wpfProperty) {
			// A null Property is skipped silently and no provider is created.
			if(property == null) return;
			WpfPropertyValueProvider<TWpfType> provider = new WpfPropertyValueProvider<TWpfType>(obj, wpfProperty);
			property.RegisterValueProvider(provider);
		}

		#region IPropertyValueProvider Members
		public object GetValue() {
			// A provider lacking an object or a property reads as null.
			if(_Object == null || _DependencyProperty == null) return null;
			object value = _Object.GetValue(_DependencyProperty);
			return PlatformEngine.Convert<TWpfType>((TWpfType)value);
		}

		public void SetValue(object value) {
			if(_Object == null || _DependencyProperty == null) return;
			// Any exception from conversion or from setting the dependency property is swallowed;
			// a failed conversion never reaches SetValue, so the old value stays.
			try {
				TWpfType wpfValue = PlatformEngine.ConvertBack<TWpfType>(value);
				_Object.SetValue(_DependencyProperty, wpfValue);
			} catch {
			}
		}

		/// <summary>
		/// Initial values go through the same conversion and write as later ones.
		/// </summary>
		public void SetInitialValue(object value) {
			this.SetValue(value);
		}

		public object Object {
			get { return _Object; }
		}
		#endregion
	}

	public class WpfRectConverter: IPropertyConverter {
		#region IPropertyConverter Members

		public object Convert(object src) {
			// Unboxing cast: anything other than a boxed WPF Rect throws.
			return WpfUtils.FromWpfRect((System.Windows.Rect)src);
		}

		public object ConvertBack(object dst) {
			return WpfUtils.ToWpfRect((DevExpress.ZenmeRix.Platform.Drawing.Rect)dst);
		}

		#endregion
	}
}
