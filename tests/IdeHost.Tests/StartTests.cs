using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace IdeHost.Tests
{
	/// <summary>
	/// The program's start: the IDE stand-in loads the package, the package's loader loads the
	/// plug-ins, and a file opens.
	/// </summary>
	public partial class StartTests : IDisposable
	{
		readonly string _Home = Path.Combine(Path.GetTempPath(), "idehost-" + Guid.NewGuid().ToString("N"));

		static string HostPath
		{
			get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/IdeHost/bin/Debug/IdeHost.exe")); }
		}

		/// <summary>The core's log of the last run (IDEHOST_LOG is set).</summary>
		string _Log;

		/// <summary>The last X display number taken by a run.</summary>
		static int _Display = 300;

		/// <summary>
		/// Runs the start command with its arguments in a home, temp folder and X display of its own (tests run side by
		/// side: no run sees another's clipboard, focus or files); gives its output.
		/// </summary>
		string Run(params string[] arguments)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + HostPath + "\" \"" + string.Join("\" \"", arguments) + "\"");
			start.EnvironmentVariables["IDEHOST_LOG"] = "1";
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			start.EnvironmentVariables["HOME"] = _Home;
			start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(_Home, ".config");
			start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(_Home, ".local");
			start.EnvironmentVariables["TMPDIR"] = Directory.CreateDirectory(Path.Combine(_Home, ".tmp")).FullName;
			int display;
			while (File.Exists("/tmp/.X" + (display = System.Threading.Interlocked.Increment(ref _Display)) + "-lock")) { }
			start.EnvironmentVariables["DISPLAY"] = ":" + display;
			using (Process server = Process.Start(new ProcessStartInfo("Xvfb", ":" + display + " -screen 0 1280x1024x8 -noreset -nolisten tcp") { UseShellExecute = false, RedirectStandardError = true }))
			using (Process process = StartWhenReady(start, display))
			try
			{
				string error = null;
				process.ErrorDataReceived += (s, e) => { if (e.Data != null) error += e.Data + Environment.NewLine; };
				process.BeginErrorReadLine();
				System.Threading.Tasks.Task<string> reading = process.StandardOutput.ReadToEndAsync();
				bool finished = process.WaitForExit(300000);
				// Only the wait without a timeout waits for the error stream's last lines to be read.
				if (finished)
					process.WaitForExit();
				if (!finished)
				{
					// Mono writes each thread's stack to the output on SIGQUIT: the failure shows where the run stood.
					Process.Start("kill", "-QUIT " + process.Id).WaitForExit();
					process.WaitForExit(5000);
					process.Kill();
				}
				Assert.True(finished, "The IDE stand-in did not finish." + (finished || !reading.Wait(10000) ? string.Empty : Environment.NewLine + reading.Result + error));
				string output = reading.Result;
				Assert.True(process.ExitCode == 0, output + error);
				_Log = error;
				return output;
			}
			finally
			{
				Process.Start("kill", server.Id.ToString()).WaitForExit();
				server.WaitForExit();
			}
		}

		/// <summary>Starts the process once the X display's socket is there.</summary>
		static Process StartWhenReady(ProcessStartInfo start, int display)
		{
			for (int wait = 0; wait < 200 && !File.Exists("/tmp/.X11-unix/X" + display); wait++)
				System.Threading.Thread.Sleep(50);
			return Process.Start(start);
		}

		public void Dispose()
		{
			if (Directory.Exists(_Home))
				Directory.Delete(_Home, true);
		}

		[Fact]
		public void StartsThePackage_LoadsThePlugIns_AndOpensAFile()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Shapes.cs");
			File.WriteAllText(file, "namespace Shapes { public class Point { int x; public int X { get { return x; } } public double Length() { return x; } } }");

			string output = Run(file);

			Assert.Contains("Package sited: DevExpress.ZenmeRix.Shell.ZenmeRixPackage", output);
			Assert.Contains("Core loaded: True", output);
			foreach (string plugIn in new string[] {
				"RallaTo",
				"DXJavaScriptLanguage",
				"DXXmlLanguage",
				"CR_MbUnitTesting",
				"BradaLor",
				"DXContextResolver",
				"DXExpressionLab",
				"JalbeRo",
				"DXProfiling",
				"DXSourceTreeResolver",
				"DXSystemSettings",
				"VeldeTro",
				"DXUserInfo",
				"RalsaBex",
				"DXXPOSupport",
				"CR_xUnitTesting",
				"CR_NUnitTesting",
				"CR_MSpecTesting",
				"CR_DecompilerUI",
				"DXMemoryLab",
				"TorsaTix",
				"DXMessageLog",
				"DXProgressEngine",
				"DXProgressVisualizer",
				"DXRegExAliasOptions",
				"TelraTro",
				"CR_DuplicateCodeUI",
				"TeldeLix",
				"DXTextFieldEngine",
				"DXAbout",
				"DXCodeDifference",
				"ObmeLin",
				"TelraTia",
				"BelvaVo",
				"ValbeTix",
				"WelbeVik",
				"DXPlugInManager",
				"CR_IntelliRush",
				"ZenvoFen",
				"CybeNia",
				"ElmeLix",
				"FensaRia",
				"ObreRio",
				"JalmeVo",
				"SolnoLia",
				"CRImportNamespace",
				"BriteLio",
				"CynoLin",
				"Refactor_ASPNET_All",
				"Refactor_All",
				"CRNavigation",
				"CR_ContinuousTesting",
				"DorbeVia",
				"CR_CodeIssueUI",
				"FeatureAdvisor",
				"CR_DebuggerVisualizer",
				"CR_UnitTestRunner",
			})
				Assert.Contains("Plug-in " + plugIn + ".dll: loaded", output);
			Assert.Contains("Class Point", output);
			Assert.Contains("Method Length", output);
			Assert.Contains("Property X", output);
		}

		[Fact]
		public void OpensACppFile_WithTheCppLanguagePlugIn()
		{
			Directory.CreateDirectory(_Home);
			string file = Path.Combine(_Home, "Counter.cpp");
			File.WriteAllText(file, "#define STEP 2\nclass Counter {\npublic:\n  int Next();\nprivate:\n  int _value;\n};\nint Counter::Next() { _value += STEP; return _value; }\n");

			string output = Run(file);

			Assert.Contains("Plug-in TelraTro.dll: loaded", output);
			Assert.Contains("(C/C++):", output);
			Assert.Contains("Class Counter", output);
			Assert.Contains("MethodPrototype Next", output);
			Assert.Contains("Variable _value", output);
			Assert.Contains("Method Next", output);
		}
	}
}
