namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The declarations that enclose an element.</summary>
	public partial interface IElement
	{
		/// <summary>The nearest enclosing type (for a type, the type that holds it; null for a top-level type).</summary>
		ITypeElement ParentType { get; }
		/// <summary>The nearest enclosing member: a method, property, event, field or type among the ancestors.</summary>
		IMemberElement ParentMember { get; }
		IMethodElement ParentMethod { get; }
		IPropertyElement ParentProperty { get; }
		IEventElement ParentEvent { get; }
		INamespaceElement ParentNamespace { get; }
	}
}
