using EnvDTE80;
using System;
using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.Platform;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Provides data for a change of a smart text buffer.
    /// </summary>
    public class SmartTextBufferChangedEventArgs
    {
        /// <summary>
        /// The defaults mark an empty change: operation None, line -1 and empty text.
        /// </summary>
        SmartTextBufferOperation _Operation;
        int _Line;
        string _Text;
        /// <summary>
        /// Initializes the SmartTextBufferChangedEventArgs instance.
        /// </summary>
        public SmartTextBufferChangedEventArgs()
            : base()
        {
            _Operation = SmartTextBufferOperation.None;
            _Line = -1;
            _Text = String.Empty;
        }
        /// <summary>
        /// Initializes the SmartTextBufferChangedEventArgs instance.
        /// </summary>
        /// <param name="operation">The operation that has occurred.</param>
        /// <param name="line">The line affected by the operation.</param>
        /// <param name="text">The text of the changed line.</param>
        public SmartTextBufferChangedEventArgs(SmartTextBufferOperation operation, int line, string text)
            : base()
        {
            _Operation = operation;
            _Line = line;
            _Text = text;
        }

        /// <summary>
        /// The operation that has occurred.
        /// </summary>
        public SmartTextBufferOperation Operation
        {
            get { return _Operation; }
            set
            {
                // The setters assign only when the value changes. They raise no notification.
                if (_Operation == value)
                    return;
                _Operation = value;
            }
        }
        /// <summary>
        /// The line affected by the operation.
        /// </summary>
        public int Line
        {
            get { return _Line; }
            set
            {
                if (_Line == value)
                    return;
                _Line = value;
            }
        }
        /// <summary>
        /// The text of the changed line.
        /// </summary>
        public string Text
        {
            get { return _Text; }
            set
            {
                // The comparison is ordinal string equality, and null is allowed.
                if (_Text == value)
                    return;
                _Text = value;
            }
        }
    }
}
