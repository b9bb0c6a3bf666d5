// Stand-in for the IDE (it can't run here): starts as the IDE starts an extension. It creates the
// real package class, sites it with the shell's services, tells it the shell is up, runs the work
// the package posts (the loader's start), then reports the loaded plug-ins and opens the file
// named on the command line with the core's parser for its language.
using System;
using System.IO;

namespace IdeHost
{
	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length < 1 || args.Length > 3)
			{
				Console.Error.WriteLine("usage: IdeHost.exe <file or .sln to open> [<command> [<line>:<column>]]");
				return 2;
			}
			Ide ide = new Ide(Console.Out);
			try
			{
				ide.Start();
				string path = Path.GetFullPath(args[0]);
				if (string.Equals(Path.GetExtension(path), ".sln", StringComparison.OrdinalIgnoreCase))
					ide.OpenSolution(path);
				else
					ide.OpenFile(path);
				if (args.Length > 1)
					ide.RunCommand(args[1]);
				ide.Close();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				return 1;
			}
			return 0;
		}
	}
}
