using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace DuplicateCodeApp.Tests {
	public class CompoundAssignmentClusterTests {
		const string Body = @"using System;

namespace Sample {
  public class {0} {
    public int Run(int[] values, int d) {
      int sum = 0;
      int count = 0;
      for (int i = 0; i < values.Length; i++) {
        if (values[i] > 100)
          sum += values[i] - d * 2;
        else
          sum += values[i];
        count = count + 1;
      }
      Console.WriteLine(""Total: "" + sum.ToString() + "" of "" + count.ToString());
      Console.WriteLine(Math.Max(sum, 10).ToString() + Math.Min(count, 2).ToString());
      Console.WriteLine(Math.Abs(sum - 4).ToString() + Math.Sign(count + 4).ToString());
      return sum + count;
    }
  }
}
";

		[Fact]
		public void TwoMethodsHoldingACompoundAssignmentAreOneCluster() {
			string solution = DuplicateCodeConsoleTests.SampleSolution();
			string folder = Path.GetDirectoryName(solution);
			foreach (string name in new[] { "First", "Second" })
				File.WriteAllText(Path.Combine(folder, name + ".cs"), Body.Replace("{0}", name));
			File.WriteAllText(Path.Combine(folder, "Sample.csproj"), "<Project ToolsVersion=\"4.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup>"
				+ "<Compile Include=\"First.cs\" /><Compile Include=\"Second.cs\" /></ItemGroup></Project>");
			string output = Path.Combine(folder, "out.xml");
			new DuplicateCodeConsole().Run(new[] { solution, output });

			XElement cluster = Assert.Single(XDocument.Load(output).Root.Elements("Cluster"));
			Assert.Equal(new[] { "First.cs|5,5;19,6", "Second.cs|5,5;19,6" },
				cluster.Elements("Duplicate").Select(d => Path.GetFileName((string)d.Attribute("FilePath")) + "|" + (string)d.Attribute("Range")).OrderBy(s => s));
		}
	}
}
