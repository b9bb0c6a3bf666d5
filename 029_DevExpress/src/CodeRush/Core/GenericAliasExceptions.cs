/*
 * Defines alias-replacement exceptions; AliasNotFoundException derives from AliasReplaceException,
 * so a handler for the base type also catches not-found cases.
 */
using System;
using System.Runtime.Serialization;

namespace DevExpress.CodeRush.Core
{
	public class AliasReplaceException : DevExpress.CodeRush.Common.ZenmeRixException
	{
		public AliasReplaceException()
		{
		}
		public AliasReplaceException(string message)
			: base(message)
		{
		}
		/// <summary>
		/// The message is run through string.Format first, so a malformed format string throws
		/// FormatException here rather than creating this exception.
		/// </summary>
		public AliasReplaceException(string message, params object[] args)
			: base(string.Format(message, args))
		{
		}
		public AliasReplaceException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
		protected AliasReplaceException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	public class AliasNotFoundException : AliasReplaceException
	{
		public AliasNotFoundException()
		{
		}
		public AliasNotFoundException(string message)
			: base(message)
		{
		}
		/// <summary>
		/// The formatted text binds to the base's single-string constructor, so it is not formatted
		/// a second time.
		/// </summary>
		public AliasNotFoundException(string message, params object[] args)
			: base(string.Format(message, args))
		{
		}
		public AliasNotFoundException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
		/// <summary>
		/// Lets serialization rebuild the exception from stored data.
		/// </summary>
		protected AliasNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
