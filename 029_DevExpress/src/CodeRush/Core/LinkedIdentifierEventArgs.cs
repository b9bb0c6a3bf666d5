/*
 * Carries one linked identifier in a read-only field fixed at construction.
 */
using System;

namespace DevExpress.CodeRush.Core
{
	public class LinkedIdentifierEventArgs : EventArgs
	{
		public readonly ILinkedIdentifier LinkedIdentifier;
		public LinkedIdentifierEventArgs(ILinkedIdentifier linkedIdentifier)
		{
			LinkedIdentifier = linkedIdentifier;
		}
	}
}
