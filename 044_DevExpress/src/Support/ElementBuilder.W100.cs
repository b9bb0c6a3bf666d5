namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ElementBuilder
	{
		/// <summary>Gives the constructor a call of another constructor of its class with the arguments (: this(...)).</summary>
		public ConstructorInitializer AddThisConstructorInitializer(Method constructor, ExpressionCollection arguments)
		{
			ConstructorInitializer initializer = BuildThisConstructorInitializer(arguments);
			if (constructor != null)
				constructor.Initializer = initializer;
			return initializer;
		}
	}
}
