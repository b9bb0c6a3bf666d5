using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Writes the code of one family of elements (expressions, members, statements, ...) for a
	/// language; the language's CodeGen hands each element to the generator of its kind and holds
	/// the writer (Code) they share.
	/// </summary>
	public abstract class LanguageElementCodeGenBase
	{
		readonly CodeGen _CodeGen;

		protected LanguageElementCodeGenBase(CodeGen codeGen)
		{
			_CodeGen = codeGen;
		}

		public CodeGen CodeGen { get { return _CodeGen; } }
		public CodeWriter Code { get { return _CodeGen.Code; } }
		public CodeGenOptions Options { get { return _CodeGen.Options; } }

		/// <summary>Writes the element when it is of this generator's family; false when it is not.</summary>
		public abstract bool GenerateElement(LanguageElement element);

		/// <summary>The code of the element, written by this generator.</summary>
		public string GenerateCode(LanguageElement element)
		{
			return _CodeGen.GenerateCode(element, this);
		}

		protected virtual void Write(string text)
		{
			Code.Write(text);
		}

		/// <summary>Leaves the element out when the collection it stands in is written, as it was written already.</summary>
		protected void AddSkiped(LanguageElement element)
		{
			_CodeGen.AddSkipped(element);
		}

		public void GenerateElementCollection(ICollection elements, string delimiter)
		{
			GenerateElementCollection(elements, delimiter, false);
		}
		/// <summary>
		/// Writes the elements with the delimiter between them, and with newLine, a line break
		/// between them too; elements marked with AddSkiped or marked removed are left out.
		/// </summary>
		public void GenerateElementCollection(ICollection elements, string delimiter, bool newLine)
		{
			if (elements == null)
				return;
			bool first = true;
			foreach (object item in elements)
			{
				LanguageElement element = item as LanguageElement;
				if (element == null || _CodeGen.TakeSkipped(element) || element.IsRemoved)
					continue;
				if (!first)
				{
					Write(delimiter);
					if (newLine)
						Code.WriteLine();
				}
				first = false;
				_CodeGen.GenerateElement(element);
			}
		}

		/// <summary>The parameters or arguments in parentheses, separated by commas.</summary>
		public virtual void GenerateParameters(ICollection parameters)
		{
			Code.Write("(");
			GenerateParameters(parameters, ", ");
			Code.Write(")");
		}
		/// <summary>The parameters or arguments with the delimiter between them.</summary>
		public void GenerateParameters(ICollection parameters, string delimiter)
		{
			GenerateElementCollection(parameters, delimiter);
		}
	}
}
