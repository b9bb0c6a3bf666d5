using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>162's part-1 refactorings, from the start.</summary>
	public partial class StartTests
	{
		/// <summary>The text of the file as the start prints it after the command.</summary>
		string TextAfterCommand(string file, params string[] command)
		{
			Directory.CreateDirectory(_Home);
			string path = Path.Combine(_Home, file);
			File.WriteAllText(path, command[command.Length - 1]);
			string[] arguments = new string[command.Length];
			arguments[0] = path;
			System.Array.Copy(command, 0, arguments, 1, command.Length - 1);
			string output = Run(arguments).Replace("\r\n", "\n");
			int start = output.IndexOf("Text of " + path + ":\n");
			Assert.True(start >= 0, output);
			return output.Substring(start + ("Text of " + path + ":\n").Length);
		}

		const string ShapeClassText = "class Shape\n{\n  public int Area() { return 1; }\n  int Hidden() { return 0; }\n}\n";

		/// <summary>Extract Interface on a class's name writes an interface of its public members (declarations only) above it, which the class then implements.</summary>
		[Fact]
		public void ExtractInterface_WritesTheClasssInterfaceAboveIt()
		{
			string text = TextAfterCommand("Shape.cs", "SmartTagExecute", "1:8", "Extract Interface", ShapeClassText);

			Assert.StartsWith("internal interface IShape\n{\n    int Area();\n}\nclass Shape : IShape\n{\n  public int Area() { return 1; }\n  int Hidden() { return 0; }\n}\n", text);
		}

		/// <summary>Extract Interface is offered on the class's name only: not inside a member's body, nor on an interface.</summary>
		[Fact]
		public void ExtractInterface_IsNotOfferedInAMethodBodyNorOnAnInterface()
		{
			Assert.StartsWith(ShapeClassText, TextAfterCommand("Body.cs", "SmartTagExecute", "3:25", "Extract Interface", ShapeClassText));
			string face = "interface IArea\n{\n  int Area();\n}\n";
			Assert.StartsWith(face, TextAfterCommand("Face.cs", "SmartTagExecute", "1:12", "Extract Interface", face));
		}
	}
}
