namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Writes type declarations: classes, structs, interfaces, enums, modules and the C++ kinds.</summary>
	public abstract class TypeDeclarationCodeGenBase : LanguageElementCodeGenBase
	{
		protected TypeDeclarationCodeGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			if (element is ManagedClass)
				GenerateManagedClassDeclaration((ManagedClass)element);
			else if (element is ValueClass)
				GenerateValueClassDeclaration((ValueClass)element);
			else if (element is Union)
				GenerateUnionDeclaration((Union)element);
			else if (element is Class)
				GenerateClassDeclaration((Class)element);
			else if (element is ManagedStruct)
				GenerateManagedStructDeclaration((ManagedStruct)element);
			else if (element is ValueStruct)
				GenerateValueStructDeclaration((ValueStruct)element);
			else if (element is Struct)
				GenerateStructDeclaration((Struct)element);
			else if (element is InterfaceClass)
				GenerateInterfaceClassDeclaration((InterfaceClass)element);
			else if (element is InterfaceStruct)
				GenerateInterfaceStructDeclaration((InterfaceStruct)element);
			else if (element is Interface)
				GenerateInterfaceDeclaration((Interface)element);
			else if (element is Enumeration)
				GenerateEnumDeclaration((Enumeration)element);
			else if (element is Module)
				GenerateModuleDeclaration((Module)element);
			else
				return false;
			return true;
		}

		protected abstract void GenerateClassDeclaration(Class type);
		protected abstract void GenerateStructDeclaration(Struct type);
		protected abstract void GenerateInterfaceDeclaration(Interface type);
		protected abstract void GenerateEnumDeclaration(Enumeration type);
		protected abstract void GenerateModuleDeclaration(Module type);
		protected abstract void GenerateUnionDeclaration(Union type);
		protected abstract void GenerateManagedClassDeclaration(ManagedClass type);
		protected abstract void GenerateManagedStructDeclaration(ManagedStruct type);
		protected abstract void GenerateInterfaceClassDeclaration(InterfaceClass type);
		protected abstract void GenerateInterfaceStructDeclaration(InterfaceStruct type);
		protected abstract void GenerateValueClassDeclaration(ValueClass type);
		protected abstract void GenerateValueStructDeclaration(ValueStruct type);
	}
}
