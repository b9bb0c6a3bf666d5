/*
 * Declares an exception type that a test method expects, keeping only its full name. Several can
 * sit on one method, and TestInfo.GetExpectedExceptions gathers them all.
 */
using System;

namespace DevExpress.CodeRush.Core {
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
	public sealed class ExpectedAttribute : Attribute {
		private string _ExceptionTypeName;
		public ExpectedAttribute(Type exceptionType) {
			if (exceptionType == null)
				throw new ArgumentNullException("exceptionType");
			// IsSubclassOf excludes the type itself, so typeof(Exception) is rejected while
			// typeof(ArgumentException) is accepted.
			if (!exceptionType.IsSubclassOf(typeof(Exception)))
				throw new ArgumentException(String.Format("Argument must be descendent of {0}.", typeof(Exception).FullName), "exceptionType");
			_ExceptionTypeName = exceptionType.FullName;
		}
		public string ExceptionTypeName { get { return _ExceptionTypeName; } }
	}
}
