using System.Collections;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>The parts of C# declarations that several generators write alike.</summary>
	internal static class CSharpCodeGenHelper
	{
		/// <summary>A name, escaped with @ where it is a keyword.</summary>
		public static void WriteName(CodeWriter code, string name)
		{
			code.Write(CSharpCodeGen.IsKeyword(name) ? "@" + name : name);
		}

		/// <summary>The attribute sections of the element, each ending its line (or, on a parameter, followed by a space).</summary>
		public static void WriteAttributes(CodeGen codeGen, LanguageElement element)
		{
			CodeElement code = element as CodeElement;
			if (code == null || code.AttributeSectionsCount == 0)
				return;
			foreach (LanguageElement section in code.AttributeSections)
				codeGen.GenerateElement(section);
		}

		static string GetVisibility(MemberVisibility visibility)
		{
			switch (visibility)
			{
				case MemberVisibility.Public: return "public";
				case MemberVisibility.Private: return "private";
				case MemberVisibility.Protected: return "protected";
				case MemberVisibility.Internal: return "internal";
				case MemberVisibility.ProtectedInternal: return "protected internal";
				default: return null;
			}
		}
		/// <summary>The visibility written for the element (none where it has the default), and its modifiers, each followed by a space.</summary>
		public static void WriteModifiers(CodeWriter code, AccessSpecifiedElement element)
		{
			string visibility = element.IsDefaultVisibility ? null : GetVisibility(element.Visibility);
			if (visibility != null)
				WriteKeywords(code, visibility);
			Method method = element as Method;
			bool isMember = !(element is BaseVariable) || ((BaseVariable)element).IsField;
			if (element.IsNew)
				WriteKeywords(code, "new");
			if (element.IsStatic && isMember)
				WriteKeywords(code, "static");
			if (element.IsExtern)
				WriteKeywords(code, "extern");
			if (element.IsAbstract && !(element.Parent is Interface))
				WriteKeywords(code, "abstract");
			if (element.IsVirtual)
				WriteKeywords(code, "virtual");
			if (element.IsOverride)
				WriteKeywords(code, "override");
			if (element.IsSealed)
				WriteKeywords(code, "sealed");
			if (element.IsReadOnly && (element is BaseVariable || element is TypeDeclaration))
				WriteKeywords(code, "readonly");
			if (element.IsVolatile && !(element is Volatile))
				WriteKeywords(code, "volatile");
			if (element.IsUnsafe)
				WriteKeywords(code, "unsafe");
			if (method != null && method.IsAsynchronous)
				WriteKeywords(code, "async");
			if (element.IsPartial)
				WriteKeywords(code, "partial");
		}
		/// <summary>Keywords separated and followed by spaces: "protected internal ".</summary>
		static void WriteKeywords(CodeWriter code, string keywords)
		{
			foreach (string keyword in keywords.Split(' '))
			{
				code.Write(keyword);
				code.Write(" ");
			}
		}

		/// <summary>The member's type: its type reference, else the type's name.</summary>
		public static void WriteMemberType(CodeGen codeGen, Member member, string defaultType)
		{
			WriteType(codeGen, member.MemberTypeReference, member.MemberType, defaultType);
		}
		public static void WriteType(CodeGen codeGen, TypeReferenceExpression type, string typeName, string defaultType)
		{
			if (type != null)
				codeGen.GenerateElement(type);
			else if (!string.IsNullOrEmpty(typeName))
				codeGen.Code.Write(typeName);
			else if (defaultType != null)
				codeGen.Code.Write(defaultType);
		}

		/// <summary>"(parameters)".</summary>
		public static void WriteParameters(LanguageElementCodeGenBase owner, ICollection parameters, string open, string close)
		{
			owner.Code.Write(open);
			owner.GenerateParameters(parameters, ", ");
			owner.Code.Write(close);
		}

		/// <summary>The type parameter list of a generic element, as its own element: &lt;T, U&gt;.</summary>
		public static void WriteTypeParameters(CodeGen codeGen, AccessSpecifiedElement element)
		{
			if (element.IsGeneric)
				codeGen.GenerateElement(element.GenericModifier);
		}
		/// <summary>The where clauses of a generic element, each on a line of its own below the header.</summary>
		public static void WriteConstraints(CodeGen codeGen, AccessSpecifiedElement element)
		{
			if (element.IsGeneric)
				codeGen.MemberGen.GenerateTypeParameterConstraints(element.GenericModifier, false);
		}

		/// <summary>
		/// The nodes of a body in braces, starting on the next line; each brace has a space beside
		/// its line break, so that a formatter keeping the body on one line leaves the space.
		/// </summary>
		public static void WriteBody(LanguageElementCodeGenBase owner, LanguageElement element)
		{
			CodeWriter code = owner.Code;
			code.Write(" ");
			code.WriteLine();
			code.Write("{ ");
			code.WriteLine();
			code.IncreaseIndent();
			owner.GenerateElementCollection(element.Nodes, string.Empty, true);
			code.DecreaseIndent();
			if (element.NodeCount > 0)
			{
				code.Write(" ");
				code.WriteLine();
			}
			code.Write("}");
		}
	}
}
