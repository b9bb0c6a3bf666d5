using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's Pull Member Up (Refactor_MoveMembers) from the start.</summary>
	public partial class StartTests
	{
		/// <summary>Pull Member Up moves a method with its doc comment into the base class, the comment ending on its last line (an empty /// line followed it).</summary>
		[Fact]
		public void PullMemberUp_MovesTheDocCommentWithoutAnEmptyLine()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Up.cs");
			File.WriteAllText(file, "class B\n{\n}\nclass D : B\n{\n    /// <summary>Twice.</summary>\n    public int F(int a)\n    {\n        return a * 2;\n    }\n}\n");

			string output = Run(file, "SmartTagExecute", "7:16", "Pull Member Up").Replace("\r\n", "\n");

			Assert.Contains("Text of " + file + ":\nclass B\n{\n    /// <summary>Twice.</summary>\n    public int F(int a)\n    {\n        return a * 2;\n    }\n}\nclass D : B\n{\n}\n", output);
		}
	}
}
