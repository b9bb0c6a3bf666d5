using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.Platform.Composition {
	/// <summary>Names an export, so that others can order themselves before or after it (metadata "Name").</summary>
	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class NameAttribute : Attribute {
		public NameAttribute(string name) {
			Name = name;
		}
		public string Name { get; }
	}
}
