using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ElementBuilder
	{
		/// <summary>Adds an empty get accessor to the property; its statements are added to it.</summary>
		public Get AddGetter(Property property) {
			return (Get)AddNode(property, BuildGetter());
		}
		/// <summary>A parameter passed by value (In), not added anywhere.</summary>
		public Param BuildInParam(string type, string name) {
			return BuildParameter(type, name, ArgumentDirection.In);
		}
	}

	public static class MemberElementCollectionExtensions
	{
		/// <summary>The collection's members as elements, in order (for LINQ).</summary>
		public static IEnumerable<IElement> GetEnumerable(this IMemberElementCollection members) {
			if (members == null)
				yield break;
			foreach (object member in members)
				if (member is IElement)
					yield return (IElement)member;
		}
	}
}
