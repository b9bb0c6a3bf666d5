using System.Collections.Generic;
using DevExpress.CodeRush.Core.CallStack;
using Xunit;

namespace CoreTests {
	public class TypeInfoTests {
		[Fact]
		public void ATypeWithoutANameGoesIntoASet() {
			HashSet<TypeInfo> types = new HashSet<TypeInfo> { TypeInfo.Empty, new TypeInfo(null) };

			Assert.Single(types);
		}

		[Fact]
		public void ANameMergedWithAnArrayNavigatesToTheArraysElementType() {
			TypeInfo type = new TypeInfo("Calc");
			type.Merge(new TypeInfo(new TypeInfo("MyApp", "Calc", null), "[]"));

			Assert.True(type.IsArray);
			Assert.Equal("MyApp.Calc", type.NavigationName);
		}
	}
}
