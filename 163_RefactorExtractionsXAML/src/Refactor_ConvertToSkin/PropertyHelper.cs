/*
 * Maps CSS declarations to ASP.NET control attribute names for the skin refactoring. The lookup
 * key is the property name, with ":value" appended only when the value is one of five keywords. So
 * font-weight:bold maps to Font-Bold, while font-weight:normal has no key and is not moved.
 * IsStyleProperty decides which declarations qualify, and ExtractAttributeFromProperty turns one
 * into a name and value.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_ConvertToSkin {
    static class PropertyHelper {
        /// <summary>
        /// Keys are lowercase and the default comparer is case-sensitive, so a property written as
        /// Color does not match.
        /// </summary>
        private static Dictionary<string, string> nameDictionary;

        static PropertyHelper() {
            nameDictionary = new Dictionary<string, string>();
            InitializeDictionary();
        }

        private static void InitializeDictionary() {
            nameDictionary.Add("background-color", "BackColor");
            nameDictionary.Add("border-color", "BorderColor");
            nameDictionary.Add("border-style", "BorderStyle");
            nameDictionary.Add("border-width", "BorderWidth");
            nameDictionary.Add("font-weight:bold", "Font-Bold");
            nameDictionary.Add("font-style:italic", "Font-Italic");
            nameDictionary.Add("font-family", "Font-Names");
            nameDictionary.Add("font-size", "Font-Size");
            nameDictionary.Add("color", "ForeColor");
            nameDictionary.Add("height", "Height");
            nameDictionary.Add("width", "Width");
            nameDictionary.Add("text-decoration:overline", "Font-Overline");
            nameDictionary.Add("text-decoration:line-through", "Font-Strikeout");
            nameDictionary.Add("text-decoration:underline", "Font-Underline");
        }

        /// <summary>
        /// Ignores letter case; only these values become part of the key, and they yield the value
        /// "True".
        /// </summary>
        private static bool IsActualValue(object value) {
            if ((value.ToString().ToLower() == "bold") || (value.ToString().ToLower() == "italic")
                    || (value.ToString().ToLower() == "overline") || (value.ToString().ToLower() == "line-through")
                    || (value.ToString().ToLower() == "underline")) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Linear scan that returns empty for an unknown key; this does not arise for declarations
        /// that IsStyleProperty accepted.
        /// </summary>
        private static string GetAttributeName(string key) {
            foreach (KeyValuePair<string, string> keyValuePair in nameDictionary) {
                if (keyValuePair.Key == key) {
                    return keyValuePair.Value;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// The key is rebuilt for each value, so only the last value counts. A declaration with no
        /// values keeps an empty key and is rejected.
        /// </summary>
        public static bool IsStyleProperty(CssPropertyDeclaration property) {
            string val = "";
            foreach (object obj in (NodeList)property.Values) {
                val = ((BaseElement)property).Name;
                if(IsActualValue(obj)) {
                    val += ":" + obj.ToString();
                }
            }
            return nameDictionary.ContainsKey(val);
        }

        private static string GetValueName(LanguageElement value) {
            return value.Name;
        }

        /// <summary>
        /// Builds the key the same way as IsStyleProperty. A keyword gives Value "True"; any other
        /// value gives that value element's name, so a color declaration becomes ForeColor with
        /// that name.
        /// </summary>
        public static HtmlAttribute ExtractAttributeFromProperty(CssPropertyDeclaration property) {
            string val;
            HtmlAttribute attr = new HtmlAttribute();
            foreach (object obj in (NodeList)property.Values) {
                val = ((BaseElement)property).Name;
                if(IsActualValue(obj)) {
                    val += ":" + obj.ToString();
                    attr.Value = "True";
                } else {
                    attr.Value = GetValueName(obj as LanguageElement);
                }
                attr.Name = GetAttributeName(val);
            }
            return attr;
        }
    }
}
