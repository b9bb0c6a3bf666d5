using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.Platform.CallStack {
	/// <summary>A type named in a call stack: its namespace, name and generic arguments ("List&lt;int&gt;").</summary>
	public class TypeInfo : IEquatable<TypeInfo> {
		public static readonly TypeInfo Empty = new TypeInfo(string.Empty, string.Empty, null);

		public TypeInfo(string @namespace, string name, IEnumerable<TypeInfo> genericArguments) {
			Namespace = @namespace ?? string.Empty;
			Name = name ?? string.Empty;
			GenericArguments = genericArguments?.ToList() ?? new List<TypeInfo>();
		}

		public string Namespace { get; }
		public string Name { get; }
		public IList<TypeInfo> GenericArguments { get; }
		public bool IsGeneric => GenericArguments.Count > 0;

		public bool Equals(TypeInfo other) => other != null && ToString() == other.ToString();
		public override bool Equals(object obj) => Equals(obj as TypeInfo);
		public override int GetHashCode() => ToString().GetHashCode();
		public override string ToString() {
			string name = Namespace.Length == 0 ? Name : Namespace + "." + Name;
			return IsGeneric ? name + "<" + string.Join(", ", GenericArguments) + ">" : name;
		}
	}
}
