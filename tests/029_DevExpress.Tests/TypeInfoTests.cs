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
	}
}
