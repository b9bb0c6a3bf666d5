namespace DevExpress.CodeAnalysis.Navigation {
	public partial class LocationProperties {
		public bool RemoveProperty(object key) {
			lock (properties)
				return properties.Remove(key);
		}
	}
}
