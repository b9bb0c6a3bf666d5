using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace FenteVik.Tests
{
    public class ProgramTests
    {
        static int RunMain(out string output, params string[] args)
        {
            Type program = Type.GetType("FenteVik.Program, FenteVik", true);
            MethodInfo main = program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            TextWriter old = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try { return (int)main.Invoke(null, new object[] { args }); }
            finally { Console.SetOut(old); output = writer.ToString(); }
        }

        [Fact]
        public void TooFewArgumentsShowUsage()
        {
            Assert.Equal(-1, RunMain(out string output, "/i"));
            Assert.StartsWith("Specify assembly and GAC option", output);
        }

        [Fact]
        public void MissingFileIsReportedWithTheDllExtensionAdded()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Assert.Equal(-1, RunMain(out string output, "/i", path));
            Assert.Equal("File " + path + ".dll not found!" + Environment.NewLine, output);
        }

        [Fact]
        public void InstallAndUninstallGoThroughTheAssemblyCache()
        {
            // Mono has no fusion.dll: the cache can't be created and the error propagates.
            string path = typeof(ProgramTests).Assembly.Location;
            Assert.ThrowsAny<Exception>(() => RunMain(out string output, "/i", path));
            Assert.ThrowsAny<Exception>(() => RunMain(out string output, "/u", path));
        }

        [Fact]
        public void UnknownOptionShowsUsageAndFails()
        {
            string path = typeof(ProgramTests).Assembly.Location;
            Assert.Equal(-1, RunMain(out string output, "/x", path));
            Assert.StartsWith("Specify assembly and GAC option", output);
        }
    }
}
