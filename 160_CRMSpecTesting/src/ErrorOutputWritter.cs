/*
 * Same capture scheme as the console writer, but for standard error: text is echoed to the
 * previous error writer and flushed batches go to the listener's error output.
 */
using DevExpress.CodeRush.Core.Testing;
using System.IO;
using System;

namespace CR_MSpecTesting
{
    public class ErrorOutputWritter: OutputWritter
    {
        public ErrorOutputWritter(IUnitTestExecuteListener listener) : base(listener)
        {
        }

        protected override TextWriter Setup()
        {
            TextWriter oldWriter = Console.Error;
            // From here on, writes to Console.Error land in this object's buffer.
            Console.SetError(this);
            return oldWriter;
        }

        public override void Out(string result)
        {
            Listener.ErrorOutput(result);
        }

        protected override void TearDown(TextWriter oldWriter)
        {
            Console.SetError(oldWriter);
        }
    }
}
