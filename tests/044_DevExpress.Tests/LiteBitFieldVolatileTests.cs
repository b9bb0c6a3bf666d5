using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class LiteBitFieldVolatileTests
	{
		[Fact]
		public void VolatileBitField_KeepsItsKind_InItsLiteForm()
		{
			// volatile int flags : 3;
			BitFieldVolatile field = new BitFieldVolatile("int", "flags", new PrimitiveExpression("3"));

			IElement lite = new LiteConverter().Convert(field);

			Assert.Equal(LanguageElementType.BitFieldVolatile, lite.ElementType);
		}
	}
}
