using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.Platform.Composition {
	/// <summary>
	/// The ordering metadata of an export: its name and the names it goes before and after. Read from the "Name",
	/// "Before" and "After" metadata (a single name or several); an export without them has none.
	/// </summary>
	public class OrderableMetadata {
		public OrderableMetadata(IDictionary<string, object> metadata) {
			Name = Read(metadata, "Name").FirstOrDefault();
			Before = Read(metadata, "Before").ToArray();
			After = Read(metadata, "After").ToArray();
		}

		static IEnumerable<string> Read(IDictionary<string, object> metadata, string key) {
			object value;
			if (metadata == null || !metadata.TryGetValue(key, out value) || value == null)
				return Enumerable.Empty<string>();
			string single = value as string;
			if (single != null)
				return new[] { single };
			IEnumerable<string> several = value as IEnumerable<string>;
			if (several != null)
				return several.Where(name => !string.IsNullOrEmpty(name));
			return Enumerable.Empty<string>();
		}

		public string Name { get; }
		public IReadOnlyList<string> Before { get; }
		public IReadOnlyList<string> After { get; }
	}
}
