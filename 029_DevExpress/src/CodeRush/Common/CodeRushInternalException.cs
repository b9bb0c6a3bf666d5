using System;

namespace DevExpress.CodeRush.Common
{
    /// <summary>
    /// Thrown when the core finds the IDE in a state it can't work with, such as a menu bar that
    /// is missing.
    /// </summary>
    [Serializable]
    public class CodeRushInternalException : ZenmeRixException
    {
        public CodeRushInternalException(string message)
            : base(message)
        {
        }
    }
}
