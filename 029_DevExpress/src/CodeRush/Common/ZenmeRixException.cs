using System;
using System.Runtime.Serialization;

namespace DevExpress.CodeRush.Common
{
    /// <summary>
    /// The core's own exception, thrown when the core is used in a state that doesn't allow the call.
    /// </summary>
    [Serializable]
    public class ZenmeRixException : Exception
    {
        public ZenmeRixException()
        {
        }
        public ZenmeRixException(string message)
            : base(message)
        {
        }
        public ZenmeRixException(string message, params object[] args)
            : base(string.Format(message, args))
        {
        }
        public ZenmeRixException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        protected ZenmeRixException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
