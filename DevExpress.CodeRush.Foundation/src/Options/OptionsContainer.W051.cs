using System;
using System.Linq.Expressions;

namespace DevExpress.CodeRush.Platform.Options {
	public abstract partial class OptionsContainer {
		/// <summary>The key of a container kept as an item of another container's list (its node's name).</summary>
		public string ItemId { get; set; }

		/// <summary>Sets an option and, when its value changed, runs what depends on it (a preview, say).</summary>
		protected void SetProperty<T>(Expression<Func<T>> property, T value, Action changed) {
			T old = GetProperty(property);
			SetProperty(property, value);
			if (!Equals(old, value))
				changed?.Invoke();
		}
	}
}
