using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>The second engine's package (039), which the IDE loads beside 080's, behind its licence check.</summary>
	public partial class StartTests
	{
		[Fact]
		public void LoadsTheEnginePackage_WhichRefusesItsFeaturesWithoutALicence()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Point.cs");
			File.WriteAllText(file, "namespace Shapes { public class Point { } }");

			string output = Run(file);

			Assert.Contains("Package sited: DevExpress.CodeRush.Package.CodeRushPackage", output);
			// No licence: the engine is not composed, and once the shell is up the package says why.
			Assert.Contains("Engine started: False", output);
			Assert.Contains("CodeRush doesn't allowed to load. Info: L - Free, T - Expired, P - Expired", _Log);
			Assert.Contains("Unlock: CodeRush stays locked", _Log);
		}
	}
}
