using System;

namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// The builder's returns, assignments, literals, code statements, implicit variables and
	/// properties, as the extractions (extract method, extract property, introduce local) build
	/// them. An expression given as object is an expression itself, or code (a snippet expression).
	/// </summary>
	public partial class ElementBuilder {
		/// <summary>return expression; the expression, or its code (a name, say).</summary>
		public virtual Return BuildReturn(object expression) {
			Expression value = GetExpressionOrSnippet(expression);
			return value == null ? new Return() : new Return(value);
		}
		/// <summary>return, with no value.</summary>
		public Return AddReturn(LanguageElement parent) {
			return (Return)AddNode(parent, new Return());
		}
		public Return AddReturn(LanguageElement parent, object expression) {
			return (Return)AddNode(parent, BuildReturn(expression));
		}

		/// <summary>target = value: the target an expression, or the name of the element assigned to.</summary>
		public virtual Assignment BuildAssignment(object target, object value) {
			return new Assignment(GetExpression(target), GetExpressionOrSnippet(value));
		}
		public Assignment AddAssignment(LanguageElement parent, object target, object value) {
			return (Assignment)AddNode(parent, BuildAssignment(target, value));
		}

		/// <summary>The literal of a value (true, 0, "text"), written by the language's generator from the value.</summary>
		public virtual PrimitiveExpression BuildPrimitiveFromObject(object value) {
			PrimitiveExpression result = new PrimitiveExpression();
			result.PrimitiveValue = value;
			result.PrimitiveType = value == null ? PrimitiveType.Null : PrimitiveTypeUtils.ToPrimitiveType(value.GetType().FullName);
			return result;
		}

		/// <summary>A statement given as code, written with the language's statement terminator after it.</summary>
		public virtual SnippetCodeStatement BuildSnippetStatement(string code) {
			return new SnippetCodeStatement(code, true);
		}
		/// <summary>
		/// Statements given as code, written as they are; where the code's terminator was cut off (it
		/// ends in neither ';' nor '}'), the language's is written after it.
		/// </summary>
		public virtual SnippetCodeStatement BuildStatement(string code) {
			string end = code == null ? string.Empty : code.TrimEnd();
			return new SnippetCodeStatement(code, end.Length > 0 && !end.EndsWith(";") && !end.EndsWith("}"));
		}

		/// <summary>A local whose type the compiler infers (var name = expression), the expression or its code.</summary>
		public virtual ImplicitVariable BuildImplicitVariable(string name, object expression) {
			return new ImplicitVariable(name, GetExpressionOrSnippet(expression));
		}
		public ImplicitVariable AddImplicitVariable(LanguageElement parent, string name, object expression) {
			return (ImplicitVariable)AddNode(parent, BuildImplicitVariable(name, expression));
		}

		/// <summary>A field or local of the type referenced.</summary>
		public Variable BuildVariable(TypeReferenceExpression type, string name) {
			Variable result = BuildVariable(string.Empty, name);
			result.MemberTypeReference = type;
			return result;
		}
		/// <summary>A field or local of the type referenced, set to the expression (an expression, or code).</summary>
		public InitializedVariable BuildInitializedVariable(TypeReferenceExpression type, string name, object expression) {
			InitializedVariable result = BuildInitializedVariable(string.Empty, name, expression);
			result.MemberTypeReference = type;
			return result;
		}

		/// <summary>A property of the type and name with the accessors given (either may be null).</summary>
		public virtual Property BuildProperty(string type, string name, Get getter, Set setter) {
			Property result = new Property(type, name);
			if (getter != null)
				result.AddNode(getter);
			if (setter != null)
				result.AddNode(setter);
			return result;
		}
		public Property AddProperty(LanguageElement parent, string type, string name, Get getter, Set setter) {
			return (Property)AddNode(parent, BuildProperty(type, name, getter, setter));
		}
	}
}
