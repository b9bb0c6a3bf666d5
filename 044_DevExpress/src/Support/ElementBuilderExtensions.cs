using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The element builder's call with an expression for its qualifier. An extension, not a second overload of
	/// ElementBuilder's own BuildMethodCall(name, arguments, string qualifier): a call that passes null for the
	/// qualifier (003's create event trigger) keeps meaning that one.
	/// </summary>
	public static class ElementBuilderExtensions
	{
		/// <summary>qualifier.name(arguments); as a statement, the qualifier an expression (an object creation, a local's reference), or none.</summary>
		public static MethodCall BuildMethodCall(this ElementBuilder builder, string name, ICollection arguments, Expression qualifier) {
			MethodCall call = new MethodCall(builder.BuildMethodReference(qualifier, name));
			if (arguments != null)
				foreach (Expression argument in arguments)
					call.AddArgument(argument);
			return call;
		}
	}
}
