using System;
using InstallerUIEngine;
using Xunit;

namespace InstallerWPFUI.Tests
{
    public class LogTests
    {
        [Fact]
        public void LogKeepsWrittenLinesAndExceptionsUntilCleared()
        {
            Log.Clear();
            Log.Write("ValidateLoginResult: Ok");
            Log.SaveException(new InvalidOperationException("Need call Show method"));
            string log = Log.GetLog();
            Assert.Contains("ValidateLoginResult: Ok" + Environment.NewLine, log);
            Assert.Contains("System.InvalidOperationException: Need call Show method", log);
            Log.Clear();
            Assert.Equal(string.Empty, Log.GetLog());
        }
    }
}
