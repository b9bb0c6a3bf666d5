using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>The element's file and full name (file:Namespace.Type.Member), which tell it from elements of the same name elsewhere.</summary>
		public string GetFullPath()
		{
			SourceFile file = FileNode;
			string fullName = FullName;
			if (file == null || string.IsNullOrEmpty(file.Name))
				return fullName;
			return file.Name + ":" + fullName;
		}
		/// <summary>Whether the element's file can't be written (a read-only file on disk).</summary>
		public bool IsInReadOnlyCode()
		{
			SourceFile file = FileNode;
			string path = file == null ? null : file.Name;
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return false;
			return new FileInfo(path).IsReadOnly;
		}
	}

	public abstract partial class Expression
	{
		/// <summary>A literal's boolean value; null when the expression is no true or false literal.</summary>
		public bool? TestValueAsBool
		{
			get
			{
				IPrimitiveExpression primitive = this as IPrimitiveExpression;
				if (primitive == null || !(primitive.Value is bool))
					return null;
				return (bool)primitive.Value;
			}
		}
	}

	public abstract partial class BaseVariable
	{
		/// <summary>The range of the assignment operator of the variable's initializer (=); empty without one.</summary>
		public SourceRange OperatorRange { get; set; }
	}

	/// <summary>A C++ literal.</summary>
	[System.Serializable]
	public class CPrimitiveExpression : PrimitiveExpression
	{
		public CPrimitiveExpression(string value)
			: base(value)
		{
		}
	}

	public static class ElementTypeExtensions
	{
		/// <summary>Whether the element's type is the type of the full name given (false without a type).</summary>
		public static bool Is(this IHasType element, string fullTypeName)
		{
			return element != null && element.Type != null && element.Type.Is(fullTypeName);
		}
		/// <summary>The text of the line (1-based), without its end.</summary>
		public static string GetText(this IDocument document, int line)
		{
			return document.GetText(new SourceRange(line, 1, line, document.LengthOfLine(line) + 1));
		}
	}
}
