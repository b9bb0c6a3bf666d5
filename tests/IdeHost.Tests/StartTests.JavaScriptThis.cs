using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>Replace "this" qualifier with Local Variable in scripts from the start.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Replace "this" qualifier with Local Variable, on `this.count` in a function expression inside a function that
		/// sets `this.count`, in a .js file and in an .html file's script, declares a local of `this.count` after that
		/// assignment and puts it in place of the inner reference (044's JavaScript parser built no element for a
		/// function expression and no qualified reference for `this.count`, and the script scope of a function
		/// expression had no range, so no inner function was found).
		/// </summary>
		[Fact]
		public void ReplaceThisWithLocal_InAScriptAndAPagesScript_DeclaresTheLocalInTheOuterFunction()
		{
			Directory.CreateDirectory(_Home);
			string script = "function Counter() {\n    this.count = 0;\n    var add = function (n) {\n        return this.count + n;\n    };\n}\n";
			string file = Path.Combine(_Home, "Counter.js");
			File.WriteAllText(file, script);
			string page = Path.Combine(_Home, "Counter.html");
			File.WriteAllText(page, "<html>\n<script type=\"text/javascript\">\n" + script + "</script>\n</html>\n");
			// Run quotes each argument; the name's own quotes are escaped within it.
			const string name = "Replace \\\"this\\\" qualifier with Local Variable";

			string output = Run(file, "SmartTagExecute", "4:21", name).Replace("\r\n", "\n");
			Assert.Matches("    this\\.count = 0;\n *var count = this\\.count;\n    var add = function \\(n\\) \\{\n        return count \\+ n;\n", output);
			Assert.Contains("<script type=\"text/javascript\">\n    function Counter() {\n        this.count = 0;\n        var count = this.count;\n        var add = function (n) {\n            return count + n;\n        };\n    }\n</script>",
				Run(page, "SmartTagExecute", "6:21", name).Replace("\r\n", "\n"));
		}
	}
}
