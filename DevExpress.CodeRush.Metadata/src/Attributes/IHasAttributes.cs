using System.Collections.Generic;

namespace DevExpress.CodeRush.Metadata.Attributes {
	/// <summary>An item that carries custom attributes (an assembly: its assembly attributes).</summary>
	public interface IHasAttributes {
		IEnumerable<IAttributeInfo> EnumerateCustomAttributes();
	}
}
