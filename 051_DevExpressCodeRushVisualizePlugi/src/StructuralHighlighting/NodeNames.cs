/*
 * Holds string constants naming kinds of code structure, from namespaces and types through
 * members, accessors and statements to initializers, lambdas and XAML elements.
 */
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting {
	sealed class NodeNames {
		/// <summary>
		/// The values are readable labels, not copies of the field names, so multi-word kinds carry
		/// spaces or lower case: PropertyGetter is "Property Getter" and ObjectInitializer is
		/// "Object initializer".
		/// </summary>
		public const string
			Namespace = "Namespace",
			Class = "Class",
			Struct = "Struct",
			Interface = "Interface",
			Enum = "Enum",
			Method = "Method",
			Property = "Property",
			PropertyGetter = "Property Getter",
			PropertySetter = "Property Setter",
			Event = "Event",
			EventAdd = "Event Add",
			EventRemove = "Event Remove",
			EventRaise = "Event Raise",
			Try = "Try",
			Finally = "Finally",
			Catch = "Catch",
			For = "For",
			ForEach = "ForEach",
			Block = "Block",
			While = "While",
			Do = "Do",
			With = "With",
			Switch = "Switch",
			Case = "Case",
			If = "If",
			Else = "Else",
			Fixed = "Fixed",
			Lock = "Lock",
			Using = "Using",
			ObjectInitializer = "Object initializer",
			AnonymousMethod = "Anonymous method",
			LambdaExpression = "Lambda expression",
			ArrayInitializer = "Array initializer",
			XamlElement = "Xaml element",
			Unsafe = "Unsafe";
	}
}
