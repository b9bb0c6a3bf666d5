namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>Declarations of the builder: namespace references, types, methods and their parameters.</summary>
	public partial class ElementBuilder {
		public virtual NamespaceReference BuildNamespaceReference(string name) {
			return new NamespaceReference(name);
		}
		public NamespaceReference AddNamespaceReference(LanguageElement parent, string name) {
			return (NamespaceReference)AddNode(parent, BuildNamespaceReference(name));
		}
		public virtual Class BuildClass(string name) {
			return new Class(name);
		}
		public Class AddClass(LanguageElement parent, string name) {
			return (Class)AddNode(parent, BuildClass(name));
		}
		/// <summary>A method returning the type (an empty type or void: a method returning nothing).</summary>
		public virtual Method BuildMethod(string type, string name) {
			return new Method(type, name);
		}
		public Method AddMethod(LanguageElement parent, string type, string name) {
			return (Method)AddNode(parent, BuildMethod(type, name));
		}
		public virtual Param BuildParameter(string type, string name, ArgumentDirection direction) {
			return new Param(type, name, direction);
		}
		/// <summary>Adds a parameter passed by value (In) to the method's parameters, or, with no method, to the top-level elements.</summary>
		public Param AddInParam(MemberWithParameters parent, string type, string name) {
			Param result = BuildParameter(type, name, ArgumentDirection.In);
			if (parent != null)
				parent.AddParameter(result);
			else
				_TopLevelElements.Add(result);
			return result;
		}
		/// <summary>Code given as text, added where an element is expected.</summary>
		public SnippetCodeElement AddSnippetCodeElement(LanguageElement parent, string code) {
			return (SnippetCodeElement)AddNode(parent, new SnippetCodeElement(code));
		}
	}
}
