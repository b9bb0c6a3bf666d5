namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Writes preprocessor directives. Each kind goes to its method; a language writes the kinds it
	/// has (C++ all of them), and one it doesn't write can't be generated.
	/// </summary>
	public abstract class DirectiveCodeGenBase : LanguageElementCodeGenBase
	{
		protected DirectiveCodeGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			if (element is RegionDirective)
				GenerateRegion((RegionDirective)element);
			else if (element is EndRegionDirective)
				GenerateEndRegion((EndRegionDirective)element);
			else if (element is DefineDirective)
				GenerateDefineDirective((DefineDirective)element);
			else if (element is UndefDirective)
				GenerateUndefDirective((UndefDirective)element);
			else if (element is IfDirective)
				GenerateIfDirective((IfDirective)element);
			else if (element is IfDefDirective)
				GenerateIfDefDirective((IfDefDirective)element);
			else if (element is IfnDefDirective)
				GenerateIfnDefDirective((IfnDefDirective)element);
			else if (element is ElifDirective)
				GenerateElifDirective((ElifDirective)element);
			else if (element is ElseDirective)
				GenerateElseDirective((ElseDirective)element);
			else if (element is EndIfDirective)
				GenerateEndIfDirective((EndIfDirective)element);
			else if (element is ErrorDirective)
				GenerateErrorDirective((ErrorDirective)element);
			else if (element is WarningDirective)
				GenerateWarningDirective((WarningDirective)element);
			else if (element is LineDirective)
				GenerateLineDirective((LineDirective)element);
			else if (element is IncludeDirective)
				GenerateIncludeDirective((IncludeDirective)element);
			else if (element is ImportDirective)
				GenerateImportDirective((ImportDirective)element);
			else
				return false;
			return true;
		}

		protected abstract void GenerateRegion(RegionDirective directive);

		/// <summary>A directive the language doesn't write: as for any element no generator writes.</summary>
		void NotWritten(PreprocessorDirective directive)
		{
			throw new System.NotSupportedException(string.Format("{0} can't generate code for {1}.", CodeGen.GetType().Name, directive.GetType().Name));
		}
		protected virtual void GenerateEndRegion(EndRegionDirective directive)
		{
			NotWritten(directive);
		}
		protected virtual void GenerateDefineDirective(DefineDirective directive)
		{
			NotWritten(directive);
		}
		protected virtual void GenerateUndefDirective(UndefDirective directive)
		{
			NotWritten(directive);
		}
		protected virtual void GenerateIfDirective(IfDirective directive)
		{
			NotWritten(directive);
		}
		protected virtual void GenerateIfDefDirective(IfDefDirective directive)
		{
			NotWritten(directive);
		}
		protected virtual void GenerateIfnDefDirective(IfnDefDirective directive)
		{
			NotWritten(directive);
		}
		protected virtual void GenerateElifDirective(ElifDirective directive)
		{
			NotWritten(directive);
		}
		protected virtual void GenerateElseDirective(ElseDirective directive)
		{
			NotWritten(directive);
		}
		protected virtual void GenerateEndIfDirective(EndIfDirective directive)
		{
			NotWritten(directive);
		}
		protected virtual void GenerateErrorDirective(ErrorDirective directive)
		{
			NotWritten(directive);
		}
		protected virtual void GenerateWarningDirective(WarningDirective directive)
		{
			NotWritten(directive);
		}
		protected virtual void GenerateLineDirective(LineDirective directive)
		{
			NotWritten(directive);
		}
		protected virtual void GenerateIncludeDirective(IncludeDirective directive)
		{
			NotWritten(directive);
		}
		protected virtual void GenerateImportDirective(ImportDirective directive)
		{
			NotWritten(directive);
		}
	}
}
