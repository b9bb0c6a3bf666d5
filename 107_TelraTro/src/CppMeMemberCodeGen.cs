/*
 * Emits C++ member declarations with the double-underscore managed keywords, building on the base
 * C++ member generator. Delegates become __delegate prototypes. Properties are split into separate
 * get_ and set_ methods, each marked __property, with a line break between them when both exist.
 * Methods whose type is Property or Event go to helpers that write __property or __event and then
 * hand off to the base method writer; their prototype type is the member type. When the property's
 * parent is an interface, accessor bodies are left out and only a semicolon is written.
 */
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro {
	public class CppMeMemberCodeGen : CppMemberCodeGen {
		public CppMeMemberCodeGen(CodeGen codeGen) : base(codeGen) {
		}

		/// <summary>
		/// Writes visibility and access specifiers, then __delegate with the return type, name and
		/// parameter list, and ends with a semicolon and no body.
		/// </summary>
		protected override void GenerateDelegate(DelegateDefinition member) {
			CppHelperCodeGen.GenerateMemberVisibility(Code, member.Visibility);
			CppHelperCodeGen.GenerateAccessSpecifiers(Code, member.AccessSpecifiers);
			Code.Write("__delegate ");
			GenerateMemberType(member);
			Code.Write(member.Name);
			Code.Write("(");
			GenerateParameters(member.Parameters, ", ");
			Code.Write(")");
			Code.Write(";");
		}

		protected virtual void GenerateEventMethod(Method method) {
			Code.Write("__event ");
			base.GenerateMethod(method);
		}
		protected virtual void GeneratePropertyMethod(Method method) {
			Code.Write("__property ");
			base.GenerateMethod(method);
		}		
		/// <summary>
		/// The setter is always attempted because GenerateSetter returns without output when there
		/// is none, so a getter-only property yields only its get_ method.
		/// </summary>
		protected override void GenerateProperty(Property property) {
			if (property.HasGetter) {
				GenerateGetter(property);
				if (property.HasSetter)
					Code.WriteLine();
			}
			GenerateSetter(property);
		}
		private void GenerateGetter(Property property) {
			Code.Write("__property ");
			Get getter = property.Getter;
			if (getter == null)
				return;
			GenerateMemberType(property);
			// The accessor name is get_ joined to the qualified property name, so a property Count
			// produces get_Count.
			Code.Write("get_");
			
			CppHelperCodeGen.GenerateQualifiedName(CodeGen, property);
			Code.Write("(");
			// Only indexed properties carry parameters into the getter; a plain property gets an
			// empty list.
			if (property.IsIndexed) {
				LanguageElementCollection parameters = GetParameters(getter);
				GenerateParameters(parameters, ", ");
			}
			Code.Write(")");
			if (CppHelperCodeGen.IsInterfaceParent(property.Parent)) {
				Code.Write(";");
				return;
			}
			Code.WriteLine();
			Code.WriteLine("{");
			Code.IncreaseIndent();
			GenerateElementCollection(getter.Nodes, string.Empty, true);
			Code.DecreaseIndent();
			if (getter.NodeCount > 0)
				Code.WriteLine();
			Code.Write("}");
		}
		private void GenerateSetter(Property property) {
			if (property == null)
				return;
			if (!property.HasSetter)
				return;
			Set setter = property.Setter;
			if (setter == null)
				return;
			Code.Write("__property void set_");
			
			CppHelperCodeGen.GenerateQualifiedName(CodeGen, property);
			Code.Write("(");
			LanguageElementCollection parameters = GetParameters(setter);
			GenerateParameters(parameters, ", ");
			// When the setter has no explicit parameters, an implicit parameter of the property's
			// type named value is written, for example set_Count(int value).
			if (parameters.Count == 0) {
				GenerateMemberType(property);
				Code.Write("value");
			}
			Code.Write(")");
			if (CppHelperCodeGen.IsInterfaceParent(property.Parent)) {
				Code.WriteLine(";");
				return;
			}
			Code.WriteLine();
			Code.WriteLine("{");
			Code.IncreaseIndent();
			GenerateElementCollection(setter.Nodes, string.Empty, true);
			Code.DecreaseIndent();
			if (setter.NodeCount > 0)
				Code.WriteLine();
			Code.Write("}");
		}	
		protected override void GenerateMethodPrototypeType(Method method) {
			MethodTypeEnum methodType = method.MethodType;
			
			if (methodType == MethodTypeEnum.Property || methodType == MethodTypeEnum.Event) {
				GenerateMemberType(method);
				return;
			}
			base.GenerateMethodPrototypeType(method);
		}
		protected override void GenerateMethod(Method method) {
			switch (method.MethodType) {
				case MethodTypeEnum.Property:
					GeneratePropertyMethod(method);
					break;
				case MethodTypeEnum.Event:
					GenerateEventMethod(method);
					break;
				default:
					base.GenerateMethod(method);
					break;
			}
		}
		
	}
}
