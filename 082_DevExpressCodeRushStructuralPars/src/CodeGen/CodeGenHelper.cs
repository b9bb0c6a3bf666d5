using System.Collections;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>The parts of C# declarations that the C# generators (and the C# language plug-in) write alike.</summary>
	public static class CodeGenHelper
	{
		/// <summary>A name, escaped with @ where it is a keyword.</summary>
		internal static void WriteName(CodeWriter code, string name)
		{
			code.Write(CSharpCodeGen.IsKeyword(name) ? "@" + name : name);
		}

		/// <summary>The attribute sections of the element, each ending its line (or, on a parameter, followed by a space).</summary>
		internal static void WriteAttributes(CodeGen codeGen, LanguageElement element)
		{
			CodeElement code = element as CodeElement;
			if (code == null || code.AttributeSectionsCount == 0)
				return;
			foreach (LanguageElement section in code.AttributeSections)
				codeGen.GenerateElement(section);
		}

		/// <summary>The C# keywords of a visibility; empty for one C# can't write.</summary>
		public static string GetVisibility(MemberVisibility visibility)
		{
			switch (visibility)
			{
				case MemberVisibility.Public: return "public";
				case MemberVisibility.Private: return "private";
				case MemberVisibility.Protected: return "protected";
				case MemberVisibility.Internal: return "internal";
				case MemberVisibility.ProtectedInternal: return "protected internal";
				default: return string.Empty;
			}
		}
		/// <summary>The visibility written for the element (none where it has the default), and its modifiers, each followed by a space.</summary>
		internal static void WriteModifiers(CodeWriter code, AccessSpecifiedElement element)
		{
			// an accessor of its member's own visibility is written without it (C# takes only a narrower one there)
			AccessSpecifiedElement owner = element is Accessor ? element.Parent as AccessSpecifiedElement : null;
			bool ownersVisibility = owner != null && owner.Visibility == element.Visibility;
			Method method = element as Method;
			// a static constructor takes no visibility in C#
			bool staticConstructor = method != null && method.IsStatic && method.MethodType == MethodTypeEnum.Constructor;
			string visibility = element.IsDefaultVisibility || ownersVisibility || staticConstructor || element.Parent is Interface ? string.Empty : GetVisibility(element.Visibility);
			if (visibility.Length > 0)
				WriteKeywords(code, visibility);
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
		internal static void WriteMemberType(CodeGen codeGen, Member member, string defaultType)
		{
			WriteType(codeGen, member.MemberTypeReference, member.MemberType, defaultType);
		}
		internal static void WriteType(CodeGen codeGen, TypeReferenceExpression type, string typeName, string defaultType)
		{
			if (type != null)
				codeGen.GenerateElement(type);
			else if (!string.IsNullOrEmpty(typeName))
				codeGen.Code.Write(typeName);
			else if (defaultType != null)
				codeGen.Code.Write(defaultType);
		}

		/// <summary>"(parameters)".</summary>
		internal static void WriteParameters(LanguageElementCodeGenBase owner, ICollection parameters, string open, string close)
		{
			owner.Code.Write(open);
			owner.GenerateParameters(parameters, ", ");
			owner.Code.Write(close);
		}

		/// <summary>The type parameter list of a generic element, as its own element: &lt;T, U&gt;.</summary>
		internal static void WriteTypeParameters(CodeGen codeGen, AccessSpecifiedElement element)
		{
			if (element.IsGeneric)
				codeGen.GenerateElement(element.GenericModifier);
		}
		/// <summary>The where clauses of a generic element, each on a line of its own below the header.</summary>
		internal static void WriteConstraints(CodeGen codeGen, AccessSpecifiedElement element)
		{
			if (element.IsGeneric)
				codeGen.MemberGen.GenerateTypeParameterConstraints(element.GenericModifier, false);
		}

		/// <summary>
		/// The nodes of a body in braces, starting on the next line; each brace has a space beside
		/// its line break, so that a formatter keeping the body on one line leaves the space.
		/// </summary>
		internal static void WriteBody(LanguageElementCodeGenBase owner, LanguageElement element)
		{
			CodeWriter code = owner.Code;
			code.Write(" ");
			code.WriteLine();
			code.Write("{ ");
			code.WriteLine();
			code.IncreaseIndent();
			RegionsInBody regions = RegionsInBody.Begin(owner.CodeGen, element);
			owner.GenerateElementCollection(element.Nodes, string.Empty, true);
			if (regions != null)
				regions.End();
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
