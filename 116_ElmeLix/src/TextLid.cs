/*
 * TextLidData is a LidData subclass whose four constructors forward their arguments to the base
 * class. TextLinkedIdentifier is a LinkedIdentifier that can be built only from a TextLidData.
 * Neither type adds state or behavior of its own.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
namespace ElmeLix
{
	internal class TextLidData : LidData
	{
		/// <summary>
		/// This shortest overload fixes propagation to Propagation.None. The other overloads
		/// forward every argument unchanged.
		/// </summary>
		public TextLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, ILinkClient client) : base(list, startPoint, endPoint, Propagation.None, client)
		{
		}
		public TextLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, ILinkClient client) : base(list, startPoint, endPoint, propagation, client)
		{
		}
		public TextLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, bool isNavField, ILinkClient client) : base(list, startPoint, endPoint, propagation, isNavField, client)
		{
		}
		public TextLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, string propagationGroup, bool isNavField, ILinkClient client) : base(list, startPoint, endPoint, propagation, propagationGroup, isNavField, client)
		{
		}
	}
	/// <summary>
	/// Requiring TextLidData in the constructor keeps this identifier from being built from any
	/// other LidData type.
	/// </summary>
	internal class TextLinkedIdentifier : LinkedIdentifier
	{
		public TextLinkedIdentifier(TextLidData data) : base(data)
		{
		}
	}
}
