namespace DevExpress.CodeRush.StructuralParser.VB
{
	/// <summary>Writes attributes (&lt;Serializable()&gt;) and comments (' text) as Visual Basic.</summary>
	public class VBSupportElementCodeGen : SupportElementCodeGenBase
	{
		public VBSupportElementCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		/// <summary>&lt;Assembly: A, B(1)&gt;; the section stands on the line before its declaration, or before a parameter.</summary>
		protected override void GenerateAttributeSection(AttributeSection section)
		{
			Write("<");
			if (section.TargetType == AttributeTargetType.Assembly)
				Write("Assembly: ");
			else if (section.TargetType == AttributeTargetType.Module)
				Write("Module: ");
			GenerateElementCollection(section.AttributeCollection, ", ");
			Write(">");
			// A section of a declaration stands before it: on the line before, or beside a parameter.
			if (section.TargetNode is Param || section.Parent is Param)
				Write(" ");
			else if (section.IsDetailNode)
				Code.WriteLine();
		}
		protected override void GenerateAttribute(Attribute attribute)
		{
			if (attribute.Qualifier != null)
			{
				CodeGen.GenerateElement(attribute.Qualifier);
				Write(".");
			}
			Write(attribute.Name);
			if (attribute.ArgumentCount > 0)
				GenerateParameters(attribute.Arguments);
		}
		/// <summary>Each line of the comment as a ' line.</summary>
		protected override void GenerateComment(Comment comment)
		{
			string[] lines = (comment.Name ?? string.Empty).Replace("\r\n", "\n").Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0)
					Code.WriteLine();
				Write("'" + lines[i]);
			}
		}
	}

	/// <summary>Writes XML documentation comments with Visual Basic's ''' prefix.</summary>
	public class VBXmlCodeGen : XmlCodeGenBase
	{
		public VBXmlCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override void GenerateXmlPrefix()
		{
			Write("'''");
		}
	}

	/// <summary>Writes Imports statements: Imports System.Text, Imports Alias = System.Text.</summary>
	public class VBNamespaceReferenceGen : NamespaceReferenceGenBase
	{
		public VBNamespaceReferenceGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		/// <summary>Visual Basic has no extern alias: the assembly's alias is imported as a namespace.</summary>
		protected override void GenerateExternAlias(ExternAlias element)
		{
			Write("Imports " + element.Name);
		}
		protected override void GenerateNamespaceReference(NamespaceReference element)
		{
			Write("Imports ");
			if (element.IsAlias)
				Write(element.AliasName + " = ");
			Write(element.Name);
		}
	}

	/// <summary>Writes a namespace block: Namespace Name ... End Namespace.</summary>
	public class VBNamespaceGen : NamespaceGenBase
	{
		public VBNamespaceGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override void GenerateNamespace(Namespace element)
		{
			Write("Namespace " + element.Name);
			VBCodeGen.WriteBody(this, element.Nodes);
			Write("End Namespace");
		}
	}
}
