/*
 * A Method node whose only addition is setting its Name from the constructor argument.
 */
namespace DevExpress.CodeRush.StructuralParser.Query
{
	class AnonymousMethod: Method
	{
		public AnonymousMethod(string name)
			: base()
		{
			Name = name;
		}
	}
}
