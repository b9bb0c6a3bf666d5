using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class LiteConversionTests
	{
		[Fact]
		public void Label_KeepsItsName_InItsLiteFormAndBack()
		{
			ILabelStatement lite = new LiteConverter().ConvertToStatement(new Label("retry"));

			Assert.Equal("retry", lite.Name);
			Label back = Assert.IsType<Label>(LanguageElementConverter.ConvertElement(lite));
			Assert.Equal("retry", back.Name);
		}

		[Fact]
		public void Property_KeepsItsOwnVisibility_WhenItsSetterIsPrivate()
		{
			// public int Count { get; private set; }
			Property property = new Property("int", "Count");
			property.Visibility = MemberVisibility.Public;
			property.AddNode(new Get());
			Set setter = new Set();
			setter.Visibility = MemberVisibility.Private;
			property.AddNode(setter);

			IPropertyElement lite = new LiteConverter().Convert(property);
			Property back = Assert.IsType<Property>(LanguageElementConverter.ConvertElement(lite));

			Assert.Equal(MemberVisibility.Public, back.Visibility);
			Assert.Equal(MemberVisibility.Private, back.Setter.Visibility);

			Property built = Assert.IsType<Property>(ElementConverter.Build(property));
			Assert.Equal(MemberVisibility.Public, built.Visibility);
			Assert.Equal(MemberVisibility.Private, built.Setter.Visibility);
		}
	}
}
