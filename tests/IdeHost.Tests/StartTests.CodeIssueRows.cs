using System.Collections.Generic;
using System.IO;

namespace IdeHost.Tests
{
	/// <summary>A solution whose code issues the Code Issues window lists, and the rows it lists for one file.</summary>
	public partial class StartTests
	{
		/// <summary>
		/// Writes a solution of a C# project A and a Visual Basic project B holding the files given (paths and texts in pairs,
		/// "A/F.cs" or "B/F.vb"), with code issues and their solution-wide analysis on in the user's options and the
		/// product's menu shown; returns the solution's path.
		/// </summary>
		string WriteIssuesSolution(params string[] pathsAndTexts)
		{
			string solution = string.Empty;
			foreach (string project in new[] { "A", "B" })
			{
				bool basic = project == "B";
				string projectFile = project + (basic ? ".vbproj" : ".csproj");
				Directory.CreateDirectory(Path.Combine(_Home, project));
				File.WriteAllText(Path.Combine(_Home, project, projectFile), "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><TargetFramework>net48</TargetFramework></PropertyGroup></Project>");
				solution += "Project(\"{" + (basic ? "F184B08F-C81C-45F6-A57F-5ABD9991F28F" : "FAE04EC0-301F-11D3-BF4B-00C04F79EFBC") + "}\") = \"" + project + "\", \"" + project + "\\" + projectFile + "\", \"{" + (basic ? "22222222-2222-2222-2222-222222222222" : "11111111-1111-1111-1111-111111111111") + "}\"\nEndProject\n";
			}
			for (int i = 0; i + 1 < pathsAndTexts.Length; i += 2)
				File.WriteAllText(Path.Combine(_Home, pathsAndTexts[i]), pathsAndTexts[i + 1]);
			string path = Path.Combine(_Home, "Issues.sln");
			File.WriteAllText(path, solution);
			WriteOption("Core", "Menu", "Values", "HideMenu", "False");
			WriteOption("Editor\\Code Analysis", "Code Issues", "General", "Enabled", "True", "SolutionWide", "True");
			return path;
		}

		/// <summary>The messages the Code Issues window of the last run lists under the file ("A/F.cs"), in their order.</summary>
		List<string> IssuesOf(string file)
		{
			const string prefix = "Tool window Code Issues row: ";
			string fileRow = "  " + Path.Combine(_Home, file);
			List<string> issues = new List<string>();
			bool inFile = false;
			foreach (string line in _Log.Replace("\r\n", "\n").Split('\n'))
			{
				if (!line.StartsWith(prefix))
					continue;
				string row = line.Substring(prefix.Length);
				if (!row.StartsWith("    "))
					inFile = row == fileRow;
				else if (inFile && row.StartsWith("      "))
					issues.Add(row.Trim());
			}
			return issues;
		}
	}
}
