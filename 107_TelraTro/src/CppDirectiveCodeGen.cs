using DevExpress.CodeRush.StructuralParser;

namespace TelraTro
{
	public class CppDirectiveCodeGen : DirectiveCodeGenBase
	{
		public CppDirectiveCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		/// <summary>
		/// With Name "MAX", params a and b and Expression "x", the output is "#define MAX(a, b) x".
		/// </summary>
		protected override void GenerateDefineDirective(DefineDirective directive)
		{
			base.Code.Write("#define ");
			base.Code.Write(directive.Name);
			GenerateParamInDefineDirective(directive.Params);
			// The replacement text is optional, so a bare symbol such as "#define DEBUG" is also
			// written.
			if (directive.Expression != null)
			{
				base.Code.Write(" ");
				base.Code.Write(directive.Expression);
			}
			base.Code.WriteLine();
		}

		protected override void GenerateIfDirective(IfDirective directive)
		{
			base.Code.Write("#if ");
			base.Code.Write(directive.Expression);
			base.Code.WriteLine();
		}

		protected override void GenerateElifDirective(ElifDirective directive)
		{
			base.Code.Write("#elif ");
			base.Code.Write(directive.Expression);
			base.Code.WriteLine();
		}

		protected override void GenerateElseDirective(ElseDirective directive)
		{
			base.Code.WriteLine("#else");
		}

		protected override void GenerateEndIfDirective(EndIfDirective directive)
		{
			base.Code.WriteLine("#endif");
		}

		protected override void GenerateUndefDirective(UndefDirective directive)
		{
			base.Code.Write("#undef ");
			base.Code.Write(directive.Symbol);
			base.Code.WriteLine();
		}

		protected override void GenerateErrorDirective(ErrorDirective directive)
		{
			base.Code.Write("#error ");
			base.Code.Write(directive.Expression);
			base.Code.WriteLine();
		}

		protected override void GenerateWarningDirective(WarningDirective directive)
		{
			base.Code.Write("#warning ");
			base.Code.Write(directive.Text);
			base.Code.WriteLine();
		}

		protected override void GenerateLineDirective(LineDirective directive)
		{
			base.Code.Write("#line ");
			base.Code.Write(directive.LineNumber.ToString());
			if (directive.FileName != null)
			{
				base.Code.Write(" ");
				base.Code.Write("\"" + directive.FileName + "\"");
			}
			base.Code.WriteLine();
		}

		protected override void GenerateRegion(RegionDirective directive)
		{
			base.Code.Write("#pragma region ");
			base.Code.Write(directive.Name);
			base.Code.WriteLine();
		}

		protected override void GenerateEndRegion(EndRegionDirective directive)
		{
			base.Code.Write("#pragma endregion");
			// A non-empty comment is appended on the same line after a single space.
			if (directive.Comment != string.Empty)
			{
				base.Code.Write(" ");
				base.Code.WriteLine(directive.Comment);
			}
			else
			{
				base.Code.WriteLine();
			}
		}

		protected override void GenerateIfDefDirective(IfDefDirective directive)
		{
			base.Code.Write("#ifdef ");
			base.Code.Write(directive.Expression);
			base.Code.WriteLine();
		}

		protected override void GenerateIfnDefDirective(IfnDefDirective directive)
		{
			base.Code.Write("#ifndef ");
			base.Code.Write(directive.Expression);
			base.Code.WriteLine();
		}

		protected override void GenerateIncludeDirective(IncludeDirective directive)
		{
			base.Code.Write("#include ");
			string beginTag = string.Empty;
			string endTag = string.Empty;
			// System includes get angle brackets, such as <vector>; all others get double quotes.
			if (directive.IsSystemFile)
			{
				beginTag = "<";
				endTag = ">";
			}
			else
			{
				beginTag = "\"";
				endTag = "\"";
			}
			base.Code.Write(beginTag);
			base.Code.Write(directive.Name);
			base.Code.Write(endTag);
		    base.Code.WriteLine();
		}

		/// <summary>
		/// Import directives produce no output.
		/// </summary>
		protected override void GenerateImportDirective(ImportDirective directive)
		{
		}

		protected void GenerateParamInDefineDirective(ParamsStringCollection paramCollection)
		{
			// A null collection writes no parentheses, which gives an object-like macro; an empty
			// collection writes "()".
			if (paramCollection == null)
				return;
			base.Code.Write("(");
			bool isFirst = true;
			int idx = 0;
			for (int c = paramCollection.Count; idx < c; ++idx)
			{

				// A comma and space go before every parameter but the first, so a, b and c give
				// "(a, b, c)".
				if (isFirst)
					isFirst = false;
				else if (idx != c)
					base.Code.Write(", ");
				base.Code.Write(paramCollection[idx]);
			}
			base.Code.Write(")");
		}
	}
}
