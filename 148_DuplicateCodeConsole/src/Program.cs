/*
 * Starts the program by passing the command-line arguments unchanged to DuplicateCodeConsole.Run.
 */
using DuplicateCodeApp;

namespace DuplicateCodeConsole
{
	class Program
	{
		static void Main(string[] args)
		{
			// Fully qualified because the simple name DuplicateCodeConsole here resolves to the
			// enclosing namespace.
			DuplicateCodeApp.DuplicateCodeConsole console = new DuplicateCodeApp.DuplicateCodeConsole();

			console.Run(args);
		}
	}
}
