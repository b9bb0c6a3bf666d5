/*
 * Linked identifiers whose text checks are handed to an ITypeLinkClient. TypeAwareLidData carries
 * the client through a chain of constructors that fill in defaults, and TypeAwareLinkedIdentifier
 * is built from that data or directly from a range. It asks the client which characters may be
 * inserted and where the first invalid character is. GetData turns an identifier back into data.
 */
using System;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace ElmeLix {

	#region TypeAwareLidData
	internal class TypeAwareLidData : LidData {
		private ITypeLinkClient m_TypeClient;
		/// <summary>
		/// The shorter overloads default to Propagation.Normal, a null propagation group and a
		/// non-navigation field.
		/// </summary>
		public TypeAwareLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, ITypeLinkClient client)
			: this(list, startPoint, endPoint, Propagation.Normal, client) { }
		public TypeAwareLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, ITypeLinkClient client)
			: this(list, startPoint, endPoint, propagation, false, client) { }
		public TypeAwareLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, bool isNavField, ITypeLinkClient client)
			: this(list, startPoint, endPoint, propagation, null, isNavField, client) { }
		public TypeAwareLidData(LinkedIdentifierList list, SourcePoint startPoint, SourcePoint endPoint, Propagation propagation, string propagationGroup, bool isNavField, ITypeLinkClient client)
			: base(list, startPoint, endPoint, propagation, propagationGroup, isNavField, client) {
			m_TypeClient = client;
		}
		public ITypeLinkClient TypeClient { get { return m_TypeClient; } }
	}
	#endregion
	#region TypeAwareLinkedIdentifier
	internal class TypeAwareLinkedIdentifier : LinkedIdentifier {
		private ITypeLinkClient m_TypeClient;
		public TypeAwareLinkedIdentifier(TypeAwareLidData data)
			: base(data) {
			m_TypeClient = data.TypeClient;
		}
		/// <summary>
		/// A null client is rejected here because both validation overrides call it
		/// unconditionally.
		/// </summary>
		public TypeAwareLinkedIdentifier(LinkedIdentifierList list, SourcePoint start, SourcePoint end, ITypeLinkClient typeClient)
			: base(list, start, end, typeClient) {
			if (typeClient == null)
				throw new ArgumentNullException("typeClient");
			m_TypeClient = typeClient;
		}
		public override bool IsValidChar(char ch, string text, int position) {
			return m_TypeClient.IsValidInsert(ch, text, position);
		}
		public override int GetFirstInvaldCharIndex(string text) {
			return m_TypeClient.GetFirstInvaldCharIndex(text);
		}
		public override LidData GetData() {
			// The shortest overload is used, so the data gets default propagation settings;
			// besides the range and client, only the formatter names are copied.
			TypeAwareLidData result = new TypeAwareLidData(InnerList, Start.ToSourcePoint(), End.ToSourcePoint(), m_TypeClient);
			result.InFormatterName = InFormatterName;
			result.OutFormatterName = OutFormatterName;
			return result;
		}
	}
	#endregion
} // ElmeLix
