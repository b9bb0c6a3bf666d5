/*
 * Stands in for a console stream: each character is buffered and also passed to the replaced
 * writer, and FlushOutput sends the buffer to the subclass's Out. Setup swaps the stream in during
 * construction, and TearDown swaps it back on disposal.
 */
using System.Text;
using DevExpress.CodeRush.Core.Testing;
using System.IO;

namespace CR_MSpecTesting
{
    public abstract class OutputWritter: TextWriter
    {
        private StringBuilder stringBuilder;
        protected TextWriter oldWriter;
        private IUnitTestExecuteListener listener;

        public abstract void Out(string output);
        protected abstract TextWriter Setup();
        protected abstract void TearDown(TextWriter oldWriter);

        public OutputWritter(IUnitTestExecuteListener listener)
        {
            this.listener = listener;
            stringBuilder = new StringBuilder();
            // Setup runs before any subclass constructor body, so subclasses must not rely on
            // their own fields there.
            oldWriter = Setup();
        }

        public override void Write(char value)
        {
            // TextWriter's other write overloads funnel into this method, so the buffer sees all
            // written text.
            stringBuilder.Append(value);
            oldWriter.Write(value);
        }

        public void FlushOutput()
        {
            string output = stringBuilder.ToString();

            if(!string.IsNullOrEmpty(output))
                Out(output);

            stringBuilder = new StringBuilder();
        }


        protected IUnitTestExecuteListener Listener
        {
            get { return listener; }
        }

        protected StringBuilder StringBuilder
        {
            get { return stringBuilder; }
        }

        public override Encoding Encoding
        {
            get { return oldWriter.Encoding; }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && oldWriter != null)
            {
                TearDown(oldWriter);
                // Clearing the reference keeps a second Dispose from restoring the stream again.
                oldWriter = null;
            }
        }
    }
}
