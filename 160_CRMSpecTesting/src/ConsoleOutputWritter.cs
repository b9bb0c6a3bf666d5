/*
 * Redirects standard output into this writer, which echoes it to the previous writer and reports
 * each flushed batch to the listener as console output.
 */
using DevExpress.CodeRush.Core.Testing;
using System.IO;
using System;

namespace CR_MSpecTesting
{
    public class ConsoleOutputWritter: OutputWritter
    {
        public ConsoleOutputWritter(IUnitTestExecuteListener listener) : base(listener)
        {
        }

        protected override TextWriter Setup()
        {
            // Called from the base constructor; the returned writer becomes the echo target and is
            // restored on dispose.
            TextWriter oldWriter = Console.Out;
            Console.SetOut(this);
            return oldWriter;
        }

        public override void Out(string result)
        {
            Listener.ConsoleOutput(result);
        }

        protected override void TearDown(TextWriter oldWriter)
        {
            Console.SetOut(oldWriter);
        }
    }
}
