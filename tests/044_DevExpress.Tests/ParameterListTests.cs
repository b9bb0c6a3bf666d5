using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class ParameterListTests
	{
		/// <summary>Parameters added to a method's parameter view as a range (introduce parameter object's constructor) become the method's.</summary>
		[Fact]
		public void Parameters_AddedAsARange_BecomeTheMethods()
		{
			Method constructor = new Method("P");
			Param a = new Param("int", "a");
			Param b = new Param("int", "b");

			constructor.Parameters.AddRange(new[] { a, b });

			Assert.Equal(2, constructor.ParameterCount);
			Assert.Same(constructor, b.Parent);
		}
	}
}
