using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using Xunit;

namespace StructuralParser.Tests
{
	public class DefaultValueGeneratorTests
	{
		[Fact]
		public void EnumDefault_IsTheMemberWithTheSmallestValue()
		{
			// enum Level { High = 5, Low = 1 }
			Enumeration level = new Enumeration("Level");
			level.AddNode(new EnumElement("High", new PrimitiveExpression("5")));
			level.AddNode(new EnumElement("Low", new PrimitiveExpression("1")));

			Assert.Equal("Low", DefaultValueGenerator.GetDefaultInitializerForType(level).Name);
		}
	}
}
