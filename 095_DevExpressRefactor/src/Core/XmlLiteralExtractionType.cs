/*
 * Distinguishes XML node, attribute and text literals, plus None at zero.
 */
namespace DevExpress.Refactor.Core {
	public enum XmlLiteralExtractionType {
		None,
		XmlNode,
		XmlAttribute,
		XmlText
	}
}
