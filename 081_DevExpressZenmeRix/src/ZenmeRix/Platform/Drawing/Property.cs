using System;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// A value that a drawing is bound to. The property holds its value; a drawing surface binds it
	/// to the platform object that shows it (RegisterValueProvider), and each later change of the
	/// value is handed on to every bound object, which repaints with it. Setting the value frame
	/// after frame animates what was drawn without drawing it again.
	/// </summary>
	public abstract class Property {
		object _Value;
		List<IPropertyValueProvider> _Providers;

		protected Property(object value) {
			_Value = value;
		}

		/// <summary>
		/// The first bound provider reports the live value (a platform may animate it on its own
		/// side); without one, the held value.
		/// </summary>
		public object GetValue() {
			if (_Providers != null && _Providers.Count > 0) {
				object value = _Providers[0].GetValue();
				if (value != null)
					return value;
			}
			return _Value;
		}

		public void SetValue(object value) {
			_Value = value;
			OnValueChanged(value);
		}

		protected virtual void OnValueChanged(object value) {
			if (_Providers == null)
				return;
			foreach (IPropertyValueProvider provider in _Providers.ToArray())
				provider.SetValue(value);
		}

		/// <summary>
		/// Binds the property to one more platform object, which starts with the current value.
		/// </summary>
		public void RegisterValueProvider(IPropertyValueProvider provider) {
			if (provider == null)
				return;
			if (_Providers == null)
				_Providers = new List<IPropertyValueProvider>();
			_Providers.Add(provider);
			provider.SetInitialValue(_Value);
		}

		protected object HeldValue {
			get { return _Value; }
		}
	}

	/// <summary>
	/// A property of one value type.
	/// </summary>
	public abstract class Property<T> : Property {
		protected Property(T value)
			: base(value) {
		}
		public T Value {
			get {
				object value = GetValue();
				if (value is T)
					return (T)value;
				return (T)HeldValue;
			}
			set { SetValue(value); }
		}
		public override string ToString() {
			return Convert.ToString(Value);
		}
	}

	public class DoubleProperty : Property<double> {
		public DoubleProperty(double value)
			: base(value) {
		}
		public static implicit operator DoubleProperty(double value) {
			return new DoubleProperty(value);
		}
	}

	public class ColorProperty : Property<Color> {
		public ColorProperty(Color value)
			: base(value) {
		}
		public static implicit operator ColorProperty(Color value) {
			return new ColorProperty(value);
		}
	}

	public class PointProperty : Property<Point> {
		public PointProperty(Point value)
			: base(value) {
		}
		public PointProperty(double x, double y)
			: this(new Point(x, y)) {
		}
		public double X {
			get { return Value.X; }
		}
		public double Y {
			get { return Value.Y; }
		}
		/// <summary>
		/// Moves the point by the given amounts; a bound drawing follows.
		/// </summary>
		public void ChangeCoordinates(double dx, double dy) {
			Value = Value.Offset(dx, dy);
		}
	}

	/// <summary>
	/// A point property whose X and Y can also be bound apart (a WPF element's Canvas.Left and
	/// Canvas.Top): each change of the point hands X and Y on to those providers.
	/// </summary>
	public class ConvertablePointProperty : PointProperty {
		List<IPropertyValueProvider> _XProviders;
		List<IPropertyValueProvider> _YProviders;

		public ConvertablePointProperty(Point value)
			: base(value) {
		}

		public void RegisterXValueProvider(IPropertyValueProvider provider) {
			Register(ref _XProviders, provider, X);
		}
		public void RegisterYValueProvider(IPropertyValueProvider provider) {
			Register(ref _YProviders, provider, Y);
		}
		static void Register(ref List<IPropertyValueProvider> list, IPropertyValueProvider provider, double value) {
			if (provider == null)
				return;
			if (list == null)
				list = new List<IPropertyValueProvider>();
			list.Add(provider);
			provider.SetInitialValue(value);
		}

		protected override void OnValueChanged(object value) {
			base.OnValueChanged(value);
			if (!(value is Point))
				return;
			Point point = (Point)value;
			if (_XProviders != null)
				foreach (IPropertyValueProvider provider in _XProviders)
					provider.SetValue(point.X);
			if (_YProviders != null)
				foreach (IPropertyValueProvider provider in _YProviders)
					provider.SetValue(point.Y);
		}
	}
}
