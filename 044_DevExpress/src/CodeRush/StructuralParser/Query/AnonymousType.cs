/*
 * A type declaration node named at construction. Its SplitOnMembers flag starts as true and can be
 * read or changed by callers.
 */
namespace DevExpress.CodeRush.StructuralParser.Query
{
	public class AnonymousType : TypeDeclaration, IAnonymousTypeElement
	{
		public const string AnonymousTypeName = "<$AnonymousTypeElement$>";
		bool _SplitOnMembers = true;
		public AnonymousType(string name): base()
		{
			Name = name;
		}
		public bool SplitOnMembers
		{
			get { return _SplitOnMembers; }
			set { _SplitOnMembers = value; }
		}
	}
}
