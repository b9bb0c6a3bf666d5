/*
 * Converts between element attributes such as BackColor or Font-Bold and CSS property
 * declarations, using two static tables that the static constructor fills once.
 * ExtractStylePropertiesFromStyleAttributes goes from an element's attributes to a dictionary of
 * CSS names and values. ExtractStyleAttributesFromStyleProperties goes from parsed CSS
 * declarations to new HtmlAttribute objects. Plain properties map name to name and keep their
 * value, while flag attributes such as Font-Italic stand for a single CSS value and carry True
 * when set.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.StructuralParser;

using DevExpress.Refactor.Core.ASP.ASPHelpers;

namespace DevExpress.Refactor.Core.ASP.ASPHelpers {
	public class StylePropertyHelper {
		/// <summary>
		/// Maps an attribute name to a CSS property name, for example BackColor to
		/// background-color; its keys are the only names GetHtmlElementStyleAttributes looks for.
		/// </summary>
		private static Dictionary<string, string> nameDictionary;
		/// <summary>
		/// Maps a flag attribute to the CSS value it stands for when true, for example Font-Bold to
		/// bold.
		/// </summary>
		private static Dictionary<string, string> valueDictionary;

		static StylePropertyHelper() {
			nameDictionary = new Dictionary<string, string>();
			valueDictionary = new Dictionary<string, string>();
			InitializeDictionaries();
		}

		private static void InitializeDictionaries() {
			nameDictionary.Add("BackColor", "background-color");
			nameDictionary.Add("BorderColor", "border-color");
			nameDictionary.Add("BorderStyle", "border-style");
			nameDictionary.Add("BorderWidth", "border-width");
			nameDictionary.Add("Font-Bold", "font-weight");
			nameDictionary.Add("Font-Italic", "font-style");
			nameDictionary.Add("Font-Names", "font-family");
			nameDictionary.Add("Font-Size", "font-size");
			nameDictionary.Add("ForeColor", "color");
			nameDictionary.Add("Height", "height");
			nameDictionary.Add("Width", "width");

			valueDictionary.Add("Font-Overline", "overline");
			valueDictionary.Add("Font-Strikeout", "line-through");
			valueDictionary.Add("Font-Underline", "underline");
			valueDictionary.Add("Font-Bold", "bold");
			valueDictionary.Add("Font-Italic", "italic");
		}

		public static List<HtmlAttribute> GetHtmlElementStyleAttributes(HtmlElement element) {
			if (element == null)
				return null;
			List<HtmlAttribute> attributes = new List<HtmlAttribute>();
			// There is one lookup per nameDictionary key, so the result holds at most one
			// attribute per key.
			foreach (KeyValuePair<string, string> pair in nameDictionary) {
				HtmlAttribute attribute = AttributeHelper.GetAttributeWithSpecificName(element, pair.Key);
				if (attribute != null)
					attributes.Add(attribute);

			}
			return attributes;
		}

		private static string ExtractAttributeName(string name, string propertyValue) {
			if (string.IsNullOrEmpty(name))
				return string.Empty;

			// The value is checked before the name, so a known flag value maps by value alone:
			// font-weight:bold gives Font-Bold, and text-decoration:underline gives
			// Font-Underline.
			foreach (KeyValuePair<string, string> pair in valueDictionary) {
				// the string is the same as a value for one of properties
				if (string.Compare(pair.Value, propertyValue, true) == 0)
					return pair.Key;
			}

			// Otherwise the name decides: width gives Width, while font-weight:normal hits
			// Font-Bold, a flag, and yields empty, so the property is dropped.
			foreach (KeyValuePair<string, string> pair in nameDictionary) {
				//means we have the same key so return this key, unless it is a flag whose value did not match
				if (string.Compare(pair.Value, name, true) == 0)
					return valueDictionary.ContainsKey(pair.Key) ? string.Empty : pair.Key;
			}
			return string.Empty;
		}

		private static string ExtractPropertyName(string name) {
			if (string.IsNullOrEmpty(name))
				return string.Empty;
			string value;
			// Lookup is case-sensitive, so the name must match the key's casing, such as "ForeColor".
			nameDictionary.TryGetValue(name, out value);
			// A name not in the table leaves value null, which the caller filters out.
			return value;
		}

		private static string ExtractAttributeValue(string value) {
			if (string.IsNullOrEmpty(value))
				return string.Empty;
			// Any known flag value, compared case-insensitively, becomes "True" (for example
			// italic); other values such as red pass through unchanged.
			foreach (string flagValue in valueDictionary.Values)
				if (string.Compare(flagValue, value, true) == 0)
					return "True";
			return value;
		}

		/// <summary>
		/// A flag attribute is replaced by its CSS value when it holds True and gives null otherwise;
		/// for example Font-Bold="False" is dropped.
		/// </summary>
		private static string ExtractPropertyValue(string value, string attributeName) {
			if (string.IsNullOrEmpty(value))
				return null;
			string attributeValue;
			if (valueDictionary.TryGetValue(attributeName, out attributeValue))
				return string.Compare(value, "True", true) == 0 ? attributeValue : null;
			return value;
		}

		public static List<HtmlAttribute> ExtractStyleAttributesFromStyleProperties(CssPropertyDeclarationCollection properties) {
			if (properties == null)
				return null;
			// Example: color:red becomes ForeColor="red" and font-style:italic becomes
			// Font-Italic="True", while properties with no mapping are skipped; the attributes are
			// new objects attached to no element.
			Dictionary<string, string> stringProperties = StyleHelper.GetCssPropertiesAsStringDictionary(properties);
			List<HtmlAttribute> attributes = new List<HtmlAttribute>();
			foreach (KeyValuePair<string, string> pair in stringProperties) {
				string name = ExtractAttributeName(pair.Key, pair.Value);
				string value = ExtractAttributeValue(pair.Value);
				if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value)) {
					HtmlAttribute attribute = new HtmlAttribute();
					attribute.Name = name;
					attribute.Value = value;
					attributes.Add(attribute);
				}
			}
			return attributes;
		}

		public static Dictionary<string, string> ExtractStylePropertiesFromStyleAttributes(HtmlElement element) {
			if (element == null)
				return null;
			List<HtmlAttribute> attributes = GetHtmlElementStyleAttributes(element);
			if (attributes == null || attributes.Count <= 0)
				return null;
			Dictionary<string, string> properties = new Dictionary<string, string>();
			// Each nameDictionary key yields at most one attribute and the CSS names are distinct,
			// so Add never meets a duplicate key. Example: BackColor="Red" and Font-Bold="True"
			// give background-color:Red and font-weight:bold.
			foreach (HtmlAttribute attribute in attributes) {
				string propertyName = ExtractPropertyName(attribute.Name);
				string propertyValue = ExtractPropertyValue(attribute.Value, attribute.Name);
				if (!string.IsNullOrEmpty(propertyName) && !string.IsNullOrEmpty(propertyValue))
					properties.Add(propertyName, propertyValue);
			}
			return properties;
		}
	}
}
