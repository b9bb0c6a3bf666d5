using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class CppModelTests
	{
		[Fact]
		public void AccessSpecifiers_CarryModifiersTypedefAndWriteOnly()
		{
			Method method = new Method("void", "Draw");
			method.IsVirtual = true;
			method.IsPureVirtual = true;
			AccessSpecifiers access = method.AccessSpecifiers;
			Assert.True(access.IsVirtual && access.IsPureVirtual);
			Assert.False(access.IsStatic || access.IsTypeDef);

			Variable alias = new Variable("int", "Count");
			alias.IsTypeDef = true;
			Variable copy = new Variable("int", "Other");
			copy.SetAccessSpecifiers(alias.AccessSpecifiers);
			Assert.True(copy.IsTypeDef);
			copy.SetAccessSpecifiers(method.AccessSpecifiers);
			Assert.False(copy.IsTypeDef);
			Assert.True(copy.IsPureVirtual);

			Property property = new Property("int", "Size");
			property.AddNode(new Set());
			Assert.True(property.AccessSpecifiers.IsWriteOnly);
			property.AddNode(new Get());
			Assert.False(property.AccessSpecifiers.IsWriteOnly);
		}

		[Fact]
		public void Accessors_AndConstructorInitializers_AsCppWritesThem()
		{
			Property property = new Property("int", "Size");
			Get getter = new Get();
			property.AddNode(getter);
			Assert.NotNull(getter.AcessorType);
			Assert.Same(property.MemberTypeReference, getter.AcessorType);
			Get prototype = new Get();
			TypeReferenceExpression type = new TypeReferenceExpression("long");
			prototype.AcessorType = type;
			Assert.Same(type, prototype.AcessorType);

			Method constructor = new Method("Point");
			constructor.AddNode(new Return());
			Assert.False(constructor.HasInitializer);
			Method initialized = new Method("Point");
			initialized.AddNode(new ConstructorInitializer());
			initialized.AddNode(new Return());
			Assert.True(initialized.HasInitializer);
		}
	}
}
