using System;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.Platform.Composition {
	/// <summary>
	/// Places a named export before or after the exports of the names given (metadata "Before" and "After"; an
	/// export may carry several).
	/// </summary>
	[MetadataAttribute]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
	public sealed class OrderAttribute : Attribute {
		public string Before { get; set; }
		public string After { get; set; }
	}
}
