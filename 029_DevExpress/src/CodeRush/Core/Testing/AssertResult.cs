using System;

namespace DevExpress.CodeRush.Core.Testing
{
    /// <summary>
    /// Holds an assertion message with the expected and actual values as strings. Setters are
    /// private, so an instance never changes after construction. Clone gives an equal, separate
    /// object.
    /// </summary>
    [Serializable]
	public class AssertResult
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="AssertResult"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="valueExpected">The value expected.</param>
        /// <param name="valueActual">The value actual.</param>
        public AssertResult(string message, string valueExpected, string valueActual)
		{
			this.Message = message;
			this.ValueExpected = valueExpected;
			this.ValueActual = valueActual;
		}

        /// <summary>
        /// Clones this result.
        /// </summary>
        /// <returns>copy the object.</returns>
		public AssertResult Clone()
		{
			return new AssertResult(this.Message, this.ValueExpected, this.ValueActual);
		}

        /// <summary>
        /// Gets the value expected.
        /// </summary>
        public string ValueExpected { get; private set; }

        /// <summary>
        /// Get the value actual
        /// </summary>
        public string ValueActual { get; private set; }

        /// <summary>
        /// Gets the assert message.
        /// </summary>
        public string Message { get; private set; }
    }
}
