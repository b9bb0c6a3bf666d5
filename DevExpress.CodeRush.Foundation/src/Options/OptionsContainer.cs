using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace DevExpress.CodeRush.Platform.Options {
	/// <summary>
	/// A set of options: its [Option] properties are what the storage keeps. A property may keep
	/// its value here (GetProperty/SetProperty, which tell bindings of each change) or in a field
	/// of its own; either way a new container starts from the declared defaults.
	/// </summary>
	public abstract partial class OptionsContainer : INotifyPropertyChanged {
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Whether an option changed since the container was loaded or saved.</summary>
		[Browsable(false)]
		public bool IsModified { get; set; }

		/// <summary>The container's options: its public properties marked [Option].</summary>
		public static IEnumerable<PropertyInfo> GetOptionProperties(Type containerType) {
			return containerType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.IsDefined(typeof(OptionAttribute), true));
		}

		/// <summary>The key the storage keeps the container under: its category and page, else its type.</summary>
		public static string GetStorageKey(Type containerType) {
			OptionsContainerAttribute attribute = containerType.GetCustomAttributes(typeof(OptionsContainerAttribute), true).OfType<OptionsContainerAttribute>().FirstOrDefault();
			if (attribute == null || String.IsNullOrEmpty(attribute.PageName))
				return containerType.FullName;
			return String.IsNullOrEmpty(attribute.Category) ? attribute.PageName : attribute.Category + "\\" + attribute.PageName;
		}

		/// <summary>
		/// Sets each option to its default for the language, else its Neutral default; an option
		/// with no default keeps what the container's constructor gave it.
		/// </summary>
		public void ApplyDefaults(string language) {
			foreach (PropertyInfo property in GetOptionProperties(GetType())) {
				OptionDefaultValueAttribute[] defaults = (OptionDefaultValueAttribute[])property.GetCustomAttributes(typeof(OptionDefaultValueAttribute), true);
				OptionDefaultValueAttribute match = defaults.FirstOrDefault(d => d.Language == language) ?? defaults.FirstOrDefault(d => d.Language == CRCOptionLanguages.Neutral);
				if (match != null)
					property.SetValue(this, ConvertValue(match.CreateValue(), property.PropertyType));
			}
			IsModified = false;
		}

		static object ConvertValue(object value, Type type) {
			if (value == null || type.IsInstanceOfType(value))
				return value;
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (target.IsEnum)
				return value is string ? Enum.Parse(target, (string)value) : Enum.ToObject(target, value);
			if (value is string) {
				TypeConverter converter = TypeDescriptor.GetConverter(target);
				if (converter.CanConvertFrom(typeof(string)))
					return converter.ConvertFromInvariantString((string)value);
			}
			return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
		}

		static string GetName<T>(Expression<Func<T>> property) {
			MemberExpression member = property.Body as MemberExpression;
			if (member == null)
				throw new ArgumentException("The expression must name a property.", "property");
			return member.Member.Name;
		}

		/// <summary>The option of that name (a property of the container), as the setup wizard reads it.</summary>
		public T GetProperty<T>(string propertyName) {
			return (T)GetType().GetProperty(propertyName).GetValue(this);
		}

		/// <summary>Sets the option of that name (a property of the container), as the setup wizard writes it.</summary>
		public void SetProperty<T>(string propertyName, T value) {
			GetType().GetProperty(propertyName).SetValue(this, value);
		}

		/// <summary>
		/// The options whose values the last save changed, on the container that OptionsChanged hands on after a
		/// save; null on a container read otherwise.
		/// </summary>
		public string[] GetChangedProperties() {
			return changedProperties;
		}
		internal string[] changedProperties;

		protected T GetProperty<T>(Expression<Func<T>> property) {
			object value;
			return values.TryGetValue(GetName(property), out value) ? (T)value : default(T);
		}

		protected void SetProperty<T>(Expression<Func<T>> property, T value) {
			string name = GetName(property);
			object old;
			if (values.TryGetValue(name, out old) && Equals(old, value))
				return;
			values[name] = value;
			OnPropertyChanged(name);
		}

		/// <summary>Sets an option kept in a field of its own, and tells bindings when it changed.</summary>
		protected void SetProperty<T>(ref T field, T value, string propertyName) {
			if (EqualityComparer<T>.Default.Equals(field, value))
				return;
			field = value;
			OnPropertyChanged(propertyName);
		}

		protected void OnPropertyChanged(string propertyName) {
			OnPropertyChanged(propertyName, true);
		}

		/// <summary>Tells bindings a property changed; a change that isn't an option's passes modified false.</summary>
		protected void OnPropertyChanged(string propertyName, bool modified) {
			if (modified)
				IsModified = true;
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
