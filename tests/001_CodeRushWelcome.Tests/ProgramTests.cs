using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace CodeRushWelcome.Tests
{
    public class ProgramTests
    {
        static string RunMain(params string[] args)
        {
            Type program = Type.GetType("CodeRushWelcome.Program, CodeRushWelcome", true);
            MethodInfo main = program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            TextWriter old = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { main.Invoke(null, new object[] { args }); }
            finally { Console.SetOut(old); }
            return output.ToString();
        }

        [Fact]
        public void NoSwitchWritesTheStoredIdAndExits()
        {
            string first = RunMain();
            string second = RunMain();
            Assert.Contains("id: ", first);
            Assert.EndsWith("exit" + Environment.NewLine, first);
            // the id is stored on the first run and read back afterwards
            Assert.Equal(first, second);
        }

        [Fact]
        public void TsiSwitchStoresTrialSendInfo()
        {
            string output = RunMain("/tsi");
            Assert.Contains("send info done", output);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DevExpress"))
                Assert.Equal("1", key.GetValue("TrialSendInfo"));
        }

        [Fact]
        public void TAndRSwitchesReportAMissingToolAndGoOn()
        {
            string output = RunMain("/t", "/v:1.0", "/r");
            Assert.Contains("reader done", output);
            Assert.Contains("register done", output);
            Assert.EndsWith("exit" + Environment.NewLine, output);
        }

        [Fact]
        public void TSwitchWithoutVersionGoesOnToR()
        {
            string output = RunMain("/t", "/r");
            Assert.Contains("reader done", output);
            Assert.Contains("register done", output);
        }
    }
}
