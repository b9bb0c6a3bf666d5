namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Writes preprocessor directives.</summary>
	public abstract class DirectiveCodeGenBase : LanguageElementCodeGenBase
	{
		protected DirectiveCodeGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			RegionDirective region = element as RegionDirective;
			if (region == null)
				return false;
			GenerateRegion(region);
			return true;
		}

		protected abstract void GenerateRegion(RegionDirective directive);
	}
}
