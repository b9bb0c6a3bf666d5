using System.Collections;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>The builder's members the feature advisor's declare providers call (CodeHelper: declare type, delegate, struct, destructor, property).</summary>
	public partial class ElementBuilder {
		/// <summary>A delegate type of the name returning nothing, with the parameters given (Param elements; the caller may set its return type).</summary>
		public virtual DelegateDefinition BuildDelegateDefinition(string name, ICollection parameters) {
			DelegateDefinition result = new DelegateDefinition(name);
			if (parameters != null)
				foreach (object parameter in parameters)
					if (parameter is Param)
						result.AddParameter((Param)parameter);
			return result;
		}
		public DelegateDefinition AddDelegateDefinition(LanguageElement parent, string name, ICollection parameters) {
			return (DelegateDefinition)AddNode(parent, BuildDelegateDefinition(name, parameters));
		}
		public virtual Struct BuildStruct(string name) {
			return new Struct(name);
		}
		public Struct AddStruct(LanguageElement parent, string name) {
			return (Struct)AddNode(parent, BuildStruct(name));
		}
		/// <summary>The destructor of the type named (~Name() in C#): a method of the type's name whose kind is Destructor.</summary>
		public virtual Method BuildDestructor(string typeName) {
			Method result = new Method(typeName);
			result.MethodType = MethodTypeEnum.Destructor;
			return result;
		}
		/// <summary>A property of the type and name with no accessors yet: the caller adds them.</summary>
		public Property BuildProperty(string type, string name) {
			return BuildProperty(type, name, null, null);
		}
	}
}
