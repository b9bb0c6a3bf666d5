using System;
using System.Linq.Expressions;

namespace DevExpress.CodeRush.Platform.Options {
	public abstract partial class OptionsContainer {
		/// <summary>Sets an option and, when its value changed, runs what depends on it (a preview, say).</summary>
		protected void SetProperty<T>(Expression<Func<T>> property, T value, Action changed) {
			T old = GetProperty(property);
			SetProperty(property, value);
			if (!Equals(old, value))
				changed?.Invoke();
		}
	}
}
