using DevExpress.CodeRush.Platform.Collections;
using Microsoft.VisualStudio.Utilities;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>The property bag of an editor buffer or view, as the engine's parts read it.</summary>
	class CRPropertyCollection : IPropertyCollection {
		readonly PropertyCollection properties;
		public CRPropertyCollection(PropertyCollection properties) {
			this.properties = properties;
		}
		public bool TryGetProperty<T>(object key, out T property) {
			property = default(T);
			return properties != null && properties.TryGetProperty(key, out property);
		}
		public void AddProperty(object key, object property) {
			properties.AddProperty(key, property);
		}
		public bool RemoveProperty(object key) {
			return properties != null && properties.RemoveProperty(key);
		}
	}
}
