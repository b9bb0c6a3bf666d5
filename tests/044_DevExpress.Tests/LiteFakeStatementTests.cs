using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class LiteFakeStatementTests
	{
		[Fact]
		public void ChildInserted_IntoAFakeStatementWithoutChildren_IsKept()
		{
			LiteConverter converter = new LiteConverter();
			IStatement fake = converter.ConvertToStatement(new NestedMethod("Local"));
			ILabelStatement label = converter.ConvertToStatement(new Label("retry"));

			((IElementModifier)fake).InsertChild(0, label);

			Assert.Same(label, Assert.Single(fake.CodeChildren));
			Assert.Same(fake, label.Parent);
		}
	}
}
