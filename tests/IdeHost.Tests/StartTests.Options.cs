using System;
using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	public partial class StartTests
	{
		/// <summary>
		/// The options page of a category ("Editor\Refactoring") is read from the user's settings folder of that category
		/// with no mapping of Windows paths (Mono's MONO_IOMAP, which the README's start commands leave unset): Extract
		/// Method puts the new method below the method it comes from, as the user's option says.
		/// </summary>
		[Fact]
		public void AnOptionsPageOfACategory_IsReadWithoutMonosPathMapping()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Extract.cs");
			File.WriteAllText(file, "class C\n{\n    int F(int a)\n    {\n        int x = a + 2;\n        System.Console.WriteLine(x);\n        return x * 3;\n    }\n}");
			WriteOption(@"Editor\Refactoring", "Extract Method", "General", "InsertCode", "AfterTarget");

			string mapping = Environment.GetEnvironmentVariable("MONO_IOMAP");
			Environment.SetEnvironmentVariable("MONO_IOMAP", null);
			string output;
			try
			{
				output = Run(file, "SmartTagExecute", "6:9-6:37", "Extract Method");
			}
			finally
			{
				Environment.SetEnvironmentVariable("MONO_IOMAP", mapping);
			}

			string text = output.Replace("\r\n", "\n");
			Assert.Contains("        FExtracted(x);\n", text.Substring(text.IndexOf("Text of " + file)));
		}
	}
}
