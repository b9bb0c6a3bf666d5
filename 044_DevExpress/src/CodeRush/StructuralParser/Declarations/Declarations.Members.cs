namespace DevExpress.CodeRush.StructuralParser
{
	public partial class TypeDeclaration
	{
		/// <summary>The type's constants (as AllFields gives its fields).</summary>
		public System.Collections.IEnumerable AllConstants { get { return new ElementEnumerable(this, typeof(Const)); } }
	}

	public partial class Const
	{
		/// <summary>A constant of the type named, without its value yet.</summary>
		public Const(string type, string name)
			: base(type, name, null)
		{
		}
	}
}

namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class CodeElement
	{
		/// <summary>Binds the comment to the element (AddCommentNode, as the accessor refactorings name it).</summary>
		public void AddComment(Comment comment)
		{
			AddCommentNode(comment);
		}
	}
}

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Variable
	{
		/// <summary>Where a Visual Basic declaration's As clause stands (Dim x As New T), as a parser records it; empty without one.</summary>
		public SourceRange AsRange { get; set; }
	}
}
