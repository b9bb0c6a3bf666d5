using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Text fields (the placeholders an expansion leaves for the user to fill in) as plug-ins reach
    /// them through CodeRush.TextFields, made by the text field engine a plug-in registers
    /// (RegisterTextFieldEngine).
    /// </summary>
    public sealed class TextFieldServices : Service
    {
        static ITextFieldEngine _Engine;

        internal TextFieldServices()
        {
        }

        protected internal override string Name
        {
            get { return ServiceNames.TextFields; }
        }

        internal static ITextFieldEngine Engine
        {
            get { return _Engine; }
            set
            {
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("TextFieldServices.Engine is already set.");
                _Engine = value;
            }
        }

        /// <summary>
        /// Makes a text field over start..end of the document; null with no text field engine.
        /// </summary>
        public TextField CreateNewTextField(TextDocument textDocument, SourcePoint start, SourcePoint end, bool clearField, string description)
        {
            ITextFieldEngine engine = Engine;
            return engine == null ? null : engine.CreateNewTextField(textDocument, start, end, clearField, description);
        }
    }
}
