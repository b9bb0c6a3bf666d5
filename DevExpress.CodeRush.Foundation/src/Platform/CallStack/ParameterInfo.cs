using System;

namespace DevExpress.CodeRush.Platform.CallStack {
	/// <summary>An argument of a call stack's frame: its type (as the debugger writes it) and name.</summary>
	public class ParameterInfo : IEquatable<ParameterInfo> {
		public ParameterInfo(string type, string name) {
			Type = type ?? string.Empty;
			Name = name ?? string.Empty;
		}
		public string Type { get; }
		public string Name { get; }
		public bool Equals(ParameterInfo other) => other != null && Type == other.Type && Name == other.Name;
		public override bool Equals(object obj) => Equals(obj as ParameterInfo);
		public override int GetHashCode() => (Type + " " + Name).GetHashCode();
		public override string ToString() => Type.Length == 0 ? Name : Type + " " + Name;
	}
}
