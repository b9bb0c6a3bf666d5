using DevExpress.CodeRush.Metadata.Signatures;

namespace DevExpress.CodeRush.Metadata {
	/// <summary>What an attribute argument holds: a constant (or an array of them), a type (by its full name) or an enum value.</summary>
	public enum ArgumentType {
		PrimitiveOrArray,
		Type,
		FieldReference
	}
	public interface IArgument {
		ITypeSignature Type { get; }
		/// <summary>The constant; an array's elements as object[]; a type's full name; an enum's underlying value.</summary>
		object Value { get; }
		ArgumentType ArgumentType { get; }
	}
	public interface INamedArgument : IArgument {
		string Name { get; }
	}
}
