/*
 * An exception type with no data of its own; each constructor hands its arguments unchanged to the
 * matching Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace DevExpress.CodeRush.Core {
    [Serializable]
    public class RefactoringException : Exception {
        public RefactoringException() : base() { }
        public RefactoringException(string message) : base(message) { }
        public RefactoringException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Used during deserialization of this [Serializable] type to restore the base exception
        /// state from info.
        /// </summary>
        protected RefactoringException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
