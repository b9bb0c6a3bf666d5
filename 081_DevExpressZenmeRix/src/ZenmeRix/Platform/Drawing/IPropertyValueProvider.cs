namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// The platform side of a bound property: a visual (GDI) or a dependency property (WPF) that
	/// shows the property's value. Object is the platform object that shows it.
	/// </summary>
	public interface IPropertyValueProvider {
		object GetValue();
		void SetValue(object value);
		void SetInitialValue(object value);
		object Object { get; }
	}
}
