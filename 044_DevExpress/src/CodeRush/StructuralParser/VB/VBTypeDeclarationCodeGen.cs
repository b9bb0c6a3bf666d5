namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>Writes type declarations as Visual Basic: Class, Structure, Interface, Enum and Module blocks.</summary>
	public class VBTypeDeclarationCodeGen : TypeDeclarationCodeGenBase
	{
		public VBTypeDeclarationCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		/// <summary>The header, its Inherits and Implements lines, the members, and the End line.</summary>
		void WriteType(TypeDeclaration type, string keyword)
		{
			VBCodeGen.WriteAttributes(this, type);
			Write(VBCodeGen.GetModifiers(type) + keyword + " " + type.Name);
			VBCodeGen.WriteTypeParameters(this, type);
			Enumeration enumeration = type as Enumeration;
			if (enumeration != null && !string.IsNullOrEmpty(enumeration.UnderlyingType))
				Write(" As " + enumeration.UnderlyingType);
			Code.WriteLine();
			Code.IncreaseIndent();
			bool interfaceInherits = type is Interface;
			if (type.PrimaryAncestorType != null)
			{
				Write("Inherits ");
				CodeGen.GenerateElement(type.PrimaryAncestorType);
				Code.WriteLine();
			}
			TypeReferenceExpressionCollection others = type.SecondaryAncestorTypes;
			if (others.Count > 0)
			{
				Write(interfaceInherits ? "Inherits " : "Implements ");
				GenerateElementCollection(others, ", ");
				Code.WriteLine();
			}
			if (type.NodeCount > 0)
			{
				GenerateElementCollection(type.Nodes, string.Empty, true);
				Code.WriteLine();
			}
			Code.DecreaseIndent();
			Write("End " + keyword);
		}

		protected override void GenerateClassDeclaration(Class type)
		{
			WriteType(type, "Class");
		}
		protected override void GenerateStructDeclaration(Struct type)
		{
			WriteType(type, "Structure");
		}
		protected override void GenerateInterfaceDeclaration(Interface type)
		{
			WriteType(type, "Interface");
		}
		protected override void GenerateEnumDeclaration(Enumeration type)
		{
			WriteType(type, "Enum");
		}
		protected override void GenerateModuleDeclaration(Module type)
		{
			WriteType(type, "Module");
		}
		// The C++ kinds are written as the Visual Basic kind they are.
		protected override void GenerateUnionDeclaration(Union type)
		{
			WriteType(type, "Structure");
		}
		protected override void GenerateManagedClassDeclaration(ManagedClass type)
		{
			WriteType(type, "Class");
		}
		protected override void GenerateManagedStructDeclaration(ManagedStruct type)
		{
			WriteType(type, "Structure");
		}
		protected override void GenerateInterfaceClassDeclaration(InterfaceClass type)
		{
			WriteType(type, "Interface");
		}
		protected override void GenerateInterfaceStructDeclaration(InterfaceStruct type)
		{
			WriteType(type, "Interface");
		}
		protected override void GenerateValueClassDeclaration(ValueClass type)
		{
			WriteType(type, "Structure");
		}
		protected override void GenerateValueStructDeclaration(ValueStruct type)
		{
			WriteType(type, "Structure");
		}
	}
}
