using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	/// <summary>The source model's walk over the nodes of a range, which replays a repeated walk from its cache.</summary>
	public class SourceModelServicesTests {
		static LanguageElement Line(Class parent, string name, int line) {
			Method method = new Method(name);
			method.SetRange(new SourceRange(line, 1, line, 10));
			parent.AddNode(method);
			return method;
		}

		[Fact]
		public void ARepeatedWalkVisitsTheSameNodes() {
			Core.Start();
			Class type = new Class();
			type.SetRange(new SourceRange(1, 1, 3, 10));
			LanguageElement first = Line(type, "First", 1);
			Line(type, "Second", 2);
			Line(type, "Third", 3);

			// The walk starts at a node that ends before the start point, so it moves on to the next.
			List<string> walked = new List<string>();
			List<string> replayed = new List<string>();
			CodeRush.Source.IterateNodesInRange(first, 2, 1, 9, 1, ea => walked.Add(ea.LanguageElement.Name), null);
			CodeRush.Source.IterateNodesInRange(first, 2, 1, 9, 1, ea => replayed.Add(ea.LanguageElement.Name), null);

			Assert.Equal(new[] { "Second", "Third" }, walked);
			Assert.Equal(walked, replayed);
		}
	}
}
