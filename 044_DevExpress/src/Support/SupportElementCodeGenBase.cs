namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Writes the elements that support code: attribute sections, attributes and comments.</summary>
	public abstract class SupportElementCodeGenBase : LanguageElementCodeGenBase
	{
		protected SupportElementCodeGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			if (element is CppAttributeSection)
				GenerateCppAttribute((CppAttributeSection)element);
			else if (element is AttributeSection)
				GenerateAttributeSection((AttributeSection)element);
			else if (element is Attribute)
				GenerateAttribute((Attribute)element);
			else if (element is Comment)
				GenerateComment((Comment)element);
			else
				return false;
			return true;
		}

		protected abstract void GenerateAttributeSection(AttributeSection section);
		protected abstract void GenerateAttribute(Attribute attribute);
		protected abstract void GenerateComment(Comment comment);
		/// <summary>A C++/CLI attribute section; written as any other section where the language has no form of its own.</summary>
		protected virtual void GenerateCppAttribute(CppAttributeSection section)
		{
			GenerateAttributeSection(section);
		}
	}

	/// <summary>
	/// Attributes and comments as the C family writes them: [target: A(x), B], // line and
	/// /* block */ comments.
	/// </summary>
	public abstract class CSupportElementCodeGen : SupportElementCodeGenBase
	{
		protected CSupportElementCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		/// <summary>The name the attribute target is written with, or null for none.</summary>
		protected virtual string GetAttributeTargetName(AttributeTargetType target)
		{
			switch (target)
			{
				case AttributeTargetType.Assembly: return "assembly";
				case AttributeTargetType.Module: return "module";
				case AttributeTargetType.Type: return "type";
				case AttributeTargetType.Method: return "method";
				case AttributeTargetType.Field: return "field";
				case AttributeTargetType.Property: return "property";
				case AttributeTargetType.Event: return "event";
				case AttributeTargetType.Param: return "param";
				case AttributeTargetType.Return: return "return";
				default: return null;
			}
		}
		/// <summary>The section; one on a parameter stays on its line, any other ends it.</summary>
		protected override void GenerateAttributeSection(AttributeSection section)
		{
			Code.Write("[");
			string target = GetAttributeTargetName(section.TargetType);
			if (target != null)
			{
				Code.Write(target);
				Code.Write(":");
				Code.Write(" ");
			}
			GenerateElementCollection(section.AttributeCollection, ", ");
			Code.Write("]");
			if (section.TargetNode is Param)
				Code.Write(" ");
			else
				Code.WriteLine();
		}
		protected override void GenerateAttribute(Attribute attribute)
		{
			GenerateAttributeQualifier(attribute, ".");
			Code.Write(attribute.Name);
			if (attribute.ArgumentCount > 0)
				GenerateParameters(attribute.Arguments);
		}
		/// <summary>The qualifier of the attribute's name and the delimiter after it, where it has one.</summary>
		protected virtual void GenerateAttributeQualifier(Attribute attribute, string delimiter)
		{
			if (attribute.Qualifier == null)
				return;
			CodeGen.GenerateElement(attribute.Qualifier);
			Code.Write(delimiter);
		}
		/// <summary>The comment; one on its own (not in a list of nodes, which breaks the lines between them) ends its line.</summary>
		protected override void GenerateComment(Comment comment)
		{
			string text = comment.Name ?? string.Empty;
			if (comment.CommentType == CommentType.MultiLine)
				Code.Write("/*" + text + "*/");
			else
				Code.Write("//" + text);
			if (comment.Parent == null)
				Code.WriteLine();
		}
	}
}
