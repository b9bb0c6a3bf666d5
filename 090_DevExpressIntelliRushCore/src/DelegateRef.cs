/*
 * Declares shared vocabulary for the completion UI: a resize event signature that reuses WPF
 * routed event arguments, enums that classify completion items and text parts, keyboard commands,
 * and an interface whose size limits can be read and changed.
 */
using System;

namespace DevExpress.IntelliRush.Core {
	public delegate void ContentResizedEventHandler(object sender, System.Windows.RoutedEventArgs e);
	public enum CompletionType {
		Unknown, All, Namespace, Class, Struct, Interface,
		Enum, Delegate, Method, ExtensionMethod, Event,
		Property, Field, Variable, Snippet, VariableInitializers,
	}
	/// <summary>
	/// Values are numbered explicitly from 0 to 10, so reordering the members does not change their
	/// numeric values.
	/// </summary>
	public enum IntelliRushKeyboardCommand {
		Commit = 0,
		Escape = 1,
		Up = 2,
		Down = 3,
		Left = 4,
		Right = 5,
		PageUp = 6,
		PageDown = 7,
		Home = 8,
		End = 9,
		Cancel = 10
	};
	/// <summary>
	/// All four limits are settable, and nothing here requires a minimum to stay below its maximum.
	/// </summary>
	public interface IMinimumResizePropertiesOwner {
		double MinimumWidth { get; set; }
		double MinimumHeight { get; set; }
		double MaximumHeight { get; set; }
		double MaximumWidth { get; set; }
	}
	public enum PartKind {
		AliasName,
		AssemblyName,
		ClassName,
		DelegateName,
		EnumName,
		ErrorTypeName,
		EventName,
		FieldName,
		InterfaceName,
		Identifier,
		Keyword,
		LabelName,
		LineBreak,
		NumericLiteral,
		StringLiteral,
		LocalName,
		MethodName,
		ModuleName,
		NamespaceName,
		Operator,
		ParameterName,
		PropertyName,
		Punctuation,
		Space,
		StructName,
		AnonymousTypeIndicator,
		Text,
		TypeParameterName,
		RangeVariableName,
		Comment,
		GenericBrace,
		ParametersBracket,
		XmlDocComment,
		ExcludedCode,
		ExtensionMethodName,
		Placeholder,
		Separator
	}
}
