namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Writes C++ templates (template &lt;...&gt; and the declarations they apply to).</summary>
	public abstract class TemplateCodeGenBase : LanguageElementCodeGenBase
	{
		protected TemplateCodeGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			TemplateModifier modifier = element as TemplateModifier;
			return modifier != null && GenerateTemplate(modifier);
		}

		/// <summary>Writes the template; false when the language has no form for it.</summary>
		public abstract bool GenerateTemplate(TemplateModifier modifier);
	}

	/// <summary>Writes the parameters of C++ templates.</summary>
	public abstract class TemplateParameterCodeGenBase : LanguageElementCodeGenBase
	{
		protected TemplateParameterCodeGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			if (element is ClassTemplateParameter)
				GenerateClassTemplateParameter((ClassTemplateParameter)element);
			else if (element is NamedTemplateParameter)
				GenerateNamedTemplateParameter((NamedTemplateParameter)element);
			else if (element is NestedTemplateParameter)
				GenerateNestedTemplateParameter((NestedTemplateParameter)element);
			else
				return false;
			return true;
		}

		protected abstract void GenerateClassTemplateParameter(ClassTemplateParameter parameter);
		protected abstract void GenerateNamedTemplateParameter(NamedTemplateParameter parameter);
		protected abstract void GenerateNestedTemplateParameter(NestedTemplateParameter parameter);
	}
}
