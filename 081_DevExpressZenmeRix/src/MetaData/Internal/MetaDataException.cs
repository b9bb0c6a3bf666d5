/*
 * Exception type whose message is given directly or built from a format string and arguments.
 */
using System;

namespace DevExpress.ZenmeRix.MetaData.Internal {
    [Serializable]
    internal class MetaDataException : Exception {
        public MetaDataException(string message)
            : base(message) {
        }
        /// <summary>
        /// string.Format runs at construction, so a placeholder with no matching argument throws
        /// FormatException here.
        /// </summary>
        public MetaDataException(string format, params object[] args)
            : base(string.Format(format, args)) {
        }
    }
}
