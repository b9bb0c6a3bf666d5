using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DevExpress.CodeRush.IntelliRush;
using Microsoft.CodeAnalysis;
using Xunit;

namespace DevExpress.CodeRush.Intellisense.Tests {
	public class W037Tests {
		static IEnumerable<SymbolDisplayPart> Parts(XmlDocVisitor visitor) {
			MethodInfo getResult = typeof(XmlDocVisitor).GetMethod("GetResult", BindingFlags.Instance | BindingFlags.NonPublic);
			return (IEnumerable<SymbolDisplayPart>)getResult.Invoke(visitor, null);
		}

		[Fact]
		public void ADocumentationCommentBecomesWordsSpacesAndItsCrefsTypeName() {
			var visitor = new XmlDocVisitor();
			visitor.Visit(XElement.Parse("<summary>Returns  the\n   <see cref=\"T:System.String\"/> value .</summary>"));
			SymbolDisplayPart[] parts = Parts(visitor).ToArray();

			Assert.Equal("Returns the String value.", string.Concat(parts.Select(p => p.ToString())));
			Assert.Equal(new[] { SymbolDisplayPartKind.Text, SymbolDisplayPartKind.Space, SymbolDisplayPartKind.Text, SymbolDisplayPartKind.Space,
				SymbolDisplayPartKind.ClassName, SymbolDisplayPartKind.Space, SymbolDisplayPartKind.Text, SymbolDisplayPartKind.Text },
				parts.Select(p => p.Kind).ToArray());
		}
	}
}
