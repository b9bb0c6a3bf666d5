using System.Collections.Generic;
using DevExpress.CodeRush.Platform.Collections;

namespace DevExpress.CodeAnalysis.Navigation {
	/// <summary>Values a search attaches to a listed place under keys (such as its "UsageType"); a key is added once.</summary>
	public partial class LocationProperties : IPropertyCollection {
		readonly Dictionary<object, object> properties = new Dictionary<object, object>();

		public void AddProperty(object key, object property) {
			lock (properties)
				properties.Add(key, property);
		}
		public bool TryGetProperty<T>(object key, out T property) {
			object value;
			lock (properties) {
				if (properties.TryGetValue(key, out value) && value is T) {
					property = (T)value;
					return true;
				}
			}
			property = default(T);
			return false;
		}
	}
}
