// Stand-in for the IDE (it can't run here): starts as the IDE starts an extension. It creates the
// real package class, sites it with the shell's services, tells it the shell is up, runs the work
// the package posts (the loader's start), then reports the loaded plug-ins and opens the file
// named on the command line with the core's parser for its language (or the solution, with its
// projects). A command named after it runs as when the user picks it in the file, opened in a view
// with the caret at the line and column given, with its arguments if any, and the text after them is
// typed at the caret; the file's text is printed after it (then each other file changed, in a view or with none); or, for Keys, the keys are pressed (or the text typed) there.
using System;
using System.IO;

namespace IdeHost
{
	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length < 1 || args.Length > 5)
			{
				Console.Error.WriteLine("usage: IdeHost.exe <file or .sln to open> [<command> [<line>:<column>[-<line>:<column>] [<arguments> [<text to type>]]]]; Keys <line>:<column> <keys or text>");
				return 2;
			}
			Ide ide = new Ide(Console.Out);
			try
			{
				ide.Start();
				string path = Path.GetFullPath(args[0]);
				bool solution = string.Equals(Path.GetExtension(path), ".sln", StringComparison.OrdinalIgnoreCase);
				if (solution)
					ide.OpenSolution(path);
				else
					ide.OpenFile(path);
				if (args.Length > 1)
				{
					System.Text.RegularExpressions.Match inSolution = System.Text.RegularExpressions.Regex.Match(args.Length > 2 && solution ? args[2] : string.Empty, @"^(.+?):(\d+:\d+(-\d+:\d+)?)$");
					if (inSolution.Success)
					{
						// In a solution the caret names its file: <file of the solution>:<line>:<column>, the file from the solution's folder.
						path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), inSolution.Groups[1].Value));
						args[2] = inSolution.Groups[2].Value;
						solution = false;
					}
					int line = 1, column = 1;
					string[] anchor = null;
					if (args.Length > 2)
					{
						// line:column, or line:column-line:column for a selection from its anchor to the caret.
						string[] range = args[2].Split('-');
						anchor = range.Length > 1 ? range[0].Split(':') : null;
						string[] caret = range[range.Length - 1].Split(':');
						line = int.Parse(caret[0]);
						column = caret.Length > 1 ? int.Parse(caret[1]) : 1;
					}
					if (!solution)
						ide.OpenDocument(path, line, column);
					if (!solution && anchor != null)
						ide.Select(int.Parse(anchor[0]), anchor.Length > 1 ? int.Parse(anchor[1]) : 1, line, column);
					if (args[1] == "Keys" && args.Length > 3)
						ide.PressKeys(args[3]);
					else
					{
						ide.RunCommandAndTests(args[1], args.Length > 3 ? args[3] : null);
						if (!solution && args.Length > 4)
							ide.Type(args[4]);
					}
					if (!solution)
					{
						Console.WriteLine("Text of {0}:", ide.NameOf(path));
						Console.WriteLine(ide.TextOf(path));
						ide.WriteOtherChangedTexts(path);
						ide.WriteChangedUnshownTexts();
					}
				}
				ide.Close();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				return 1;
			}
			// The IDE's exit ends its process with every thread in it. Mono waits for foreground threads instead (a
			// plug-in's window thread, such as 126's progress hint, may still be in its message loop).
			Console.Out.Flush();
			Environment.Exit(0);
			return 0;
		}
	}
}
