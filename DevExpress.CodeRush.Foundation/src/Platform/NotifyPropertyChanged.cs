using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace DevExpress.CodeRush.Platform {
	/// <summary>
	/// Base of view models: properties keep their values here by name (given as an expression of the property), and
	/// setting a different value raises PropertyChanged.
	/// </summary>
	public abstract class NotifyPropertyChanged : INotifyPropertyChanged {
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public event PropertyChangedEventHandler PropertyChanged;

		static string GetPropertyName<T>(Expression<Func<T>> property) {
			MemberExpression member = property.Body as MemberExpression;
			if (member == null)
				throw new ArgumentException("The expression must name a property.", nameof(property));
			return member.Member.Name;
		}

		protected T GetProperty<T>(Expression<Func<T>> property) {
			object value;
			return values.TryGetValue(GetPropertyName(property), out value) ? (T)value : default(T);
		}

		protected bool SetProperty<T>(Expression<Func<T>> property, T value) {
			string name = GetPropertyName(property);
			object oldValue;
			if (values.TryGetValue(name, out oldValue) && EqualityComparer<T>.Default.Equals((T)oldValue, value))
				return false;
			values[name] = value;
			RaisePropertyChanged(name);
			return true;
		}

		protected void RaisePropertyChanged(string propertyName) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
