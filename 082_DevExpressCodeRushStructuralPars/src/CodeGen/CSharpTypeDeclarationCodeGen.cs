using System;

namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>Writes classes, structs, interfaces and enums as C#.</summary>
	public class CSharpTypeDeclarationCodeGen : TypeDeclarationCodeGenBase
	{
		public CSharpTypeDeclarationCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		/// <summary>Attributes, modifiers, "keyword Name&lt;T&gt; : ancestors", constraints, then the members in braces.</summary>
		void GenerateTypeDeclaration(TypeDeclaration type, string keyword)
		{
			CSharpCodeGenHelper.WriteAttributes(CodeGen, type);
			CSharpCodeGenHelper.WriteModifiers(Code, type);
			Code.Write(keyword);
			Code.Write(" ");
			CSharpCodeGenHelper.WriteName(Code, type.Name);
			CSharpCodeGenHelper.WriteTypeParameters(CodeGen, type);
			GenerateAncestors(type);
			CSharpCodeGenHelper.WriteConstraints(CodeGen, type);
			CSharpCodeGenHelper.WriteBody(this, type);
		}
		void GenerateAncestors(TypeDeclaration type)
		{
			bool first = true;
			if (type.PrimaryAncestorType != null)
			{
				WriteColon();
				CodeGen.GenerateElement(type.PrimaryAncestorType);
				first = false;
			}
			foreach (TypeReferenceExpression ancestor in type.SecondaryAncestorTypes)
			{
				if (first)
					WriteColon();
				else
				{
					Code.Write(",");
					Code.Write(" ");
				}
				first = false;
				CodeGen.GenerateElement(ancestor);
			}
		}
		void WriteColon()
		{
			Code.Write(" ");
			Code.Write(":");
			Code.Write(" ");
		}

		protected override void GenerateClassDeclaration(Class type)
		{
			GenerateTypeDeclaration(type, "class");
		}
		protected override void GenerateStructDeclaration(Struct type)
		{
			GenerateTypeDeclaration(type, "struct");
		}
		protected override void GenerateInterfaceDeclaration(Interface type)
		{
			GenerateTypeDeclaration(type, "interface");
		}
		/// <summary>"enum Name : underlying type", then the members, one a line.</summary>
		protected override void GenerateEnumDeclaration(Enumeration type)
		{
			CSharpCodeGenHelper.WriteAttributes(CodeGen, type);
			CSharpCodeGenHelper.WriteModifiers(Code, type);
			Code.Write("enum");
			Code.Write(" ");
			CSharpCodeGenHelper.WriteName(Code, type.Name);
			if (!string.IsNullOrEmpty(type.UnderlyingType))
			{
				WriteColon();
				Code.Write(type.UnderlyingType);
			}
			CSharpCodeGenHelper.WriteBody(this, type);
		}

		/// <summary>The kinds of other languages (Visual Basic's modules, C++'s managed types) C# can't declare.</summary>
		static NotSupportedException NotInCSharp(TypeDeclaration type)
		{
			return new NotSupportedException(string.Format("C# has no {0}.", type.ElementType));
		}
		protected override void GenerateModuleDeclaration(Module type)
		{
			throw NotInCSharp(type);
		}
		protected override void GenerateUnionDeclaration(Union type)
		{
			throw NotInCSharp(type);
		}
		protected override void GenerateManagedClassDeclaration(ManagedClass type)
		{
			throw NotInCSharp(type);
		}
		protected override void GenerateManagedStructDeclaration(ManagedStruct type)
		{
			throw NotInCSharp(type);
		}
		protected override void GenerateInterfaceClassDeclaration(InterfaceClass type)
		{
			throw NotInCSharp(type);
		}
		protected override void GenerateInterfaceStructDeclaration(InterfaceStruct type)
		{
			throw NotInCSharp(type);
		}
		protected override void GenerateValueClassDeclaration(ValueClass type)
		{
			throw NotInCSharp(type);
		}
		protected override void GenerateValueStructDeclaration(ValueStruct type)
		{
			throw NotInCSharp(type);
		}
	}
}
