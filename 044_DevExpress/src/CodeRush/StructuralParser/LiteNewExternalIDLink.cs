/*
 * Abstract XML node base for external-ID links; it adds nothing to LiteBaseXmlNode.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal abstract class LiteNewExternalIDLink : LiteBaseXmlNode, INewExternalIDLink {
		protected LiteNewExternalIDLink() {
		}
	}
}
