namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Writes preprocessor directives. Each kind goes to its method; the base writes them as the C
	/// family does (#define NAME text, #if condition, ...), each ending its line, and a language
	/// writes its own where it differs.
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

		/// <summary>Writes "#keyword text" (or "#keyword" where the text is empty) and ends the line.</summary>
		void WriteDirective(string keyword, string text)
		{
			Code.Write(string.IsNullOrEmpty(text) ? keyword : keyword + " " + text);
			Code.WriteLine();
		}
		protected virtual void GenerateEndRegion(EndRegionDirective directive)
		{
			WriteDirective("#endregion", directive.Comment);
		}
		/// <summary>#define NAME, NAME(a, b) for a macro with parameters, then the replacement text.</summary>
		protected virtual void GenerateDefineDirective(DefineDirective directive)
		{
			string name = directive.Name;
			if (directive.Params != null)
			{
				string[] names = new string[directive.Params.Count];
				directive.Params.CopyTo(names, 0);
				name += "(" + string.Join(", ", names) + ")";
			}
			WriteDirective("#define", string.IsNullOrEmpty(directive.Expression) ? name : name + " " + directive.Expression);
		}
		protected virtual void GenerateUndefDirective(UndefDirective directive)
		{
			WriteDirective("#undef", directive.Symbol);
		}
		protected virtual void GenerateIfDirective(IfDirective directive)
		{
			WriteDirective("#if", directive.Expression);
		}
		protected virtual void GenerateIfDefDirective(IfDefDirective directive)
		{
			WriteDirective("#ifdef", directive.Expression);
		}
		protected virtual void GenerateIfnDefDirective(IfnDefDirective directive)
		{
			WriteDirective("#ifndef", directive.Expression);
		}
		protected virtual void GenerateElifDirective(ElifDirective directive)
		{
			WriteDirective("#elif", directive.Expression);
		}
		protected virtual void GenerateElseDirective(ElseDirective directive)
		{
			WriteDirective("#else", null);
		}
		protected virtual void GenerateEndIfDirective(EndIfDirective directive)
		{
			WriteDirective("#endif", null);
		}
		protected virtual void GenerateErrorDirective(ErrorDirective directive)
		{
			WriteDirective("#error", directive.Expression);
		}
		protected virtual void GenerateWarningDirective(WarningDirective directive)
		{
			WriteDirective("#warning", directive.Text);
		}
		/// <summary>#line number, then the file name in quotes where it has one.</summary>
		protected virtual void GenerateLineDirective(LineDirective directive)
		{
			string text = directive.LineNumber.ToString();
			if (directive.FileName != null)
				text += " \"" + directive.FileName + "\"";
			WriteDirective("#line", text);
		}
		/// <summary>#include &lt;name&gt; for a system header, #include "name" for any other.</summary>
		protected virtual void GenerateIncludeDirective(IncludeDirective directive)
		{
			WriteDirective("#include", directive.IsSystemFile ? "<" + directive.Name + ">" : "\"" + directive.Name + "\"");
		}
		protected virtual void GenerateImportDirective(ImportDirective directive)
		{
			WriteDirective("#import", "\"" + directive.Name + "\"");
		}
	}
}
