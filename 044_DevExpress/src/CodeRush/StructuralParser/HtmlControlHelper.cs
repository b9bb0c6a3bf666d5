/*
 * Maps an HTML tag name, and for input tags also the type attribute, to the simple name of a
 * matching HTML control class, with generic names for anything not listed.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser
{
    internal class HtmlControlHelper
    {
        /// <summary>
        /// Lowercasing makes the match case-insensitive, so "CheckBox" gives HtmlInputCheckBox. A
        /// null or empty type returns an empty string rather than HtmlInputControl.
        /// </summary>
        private static string GetHtmlInputControlSimpleTypeName(string type)
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(type))
                return result;

            type = type.ToLower();
            switch (type)
            {
                case "button":
                    return "HtmlInputButton";
                case "submit":
                    return "HtmlInputSubmit";
                case "reset":
                    return "HtmlInputReset";
                case "checkbox":
                    return "HtmlInputCheckBox";
                case "file":
                    return "HtmlInputFile";
                case "image":
                    return "HtmlInputImage";
                case "password":
                    return "HtmlInputPassword";
                case "radio":
                    return "HtmlInputRadioButton";
                case "text":
                    return "HtmlInputText";
                case "hidden":
                    return "HtmlInputHidden";
                // Any unlisted or unknown input type falls back to the generic
                // input control name.
                default:
                    return "HtmlInputControl";
            }
        }
        /// <summary>
        /// An empty tag name gives an empty string, and any unlisted tag gives HtmlGenericControl.
        /// The type argument matters only for input: ("INPUT", "radio") gives HtmlInputRadioButton.
        /// Both td and th give HtmlTableCell.
        /// </summary>
        public static string GetSimpleTypeName(string tagName, string type)
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(tagName))
                return result;

            tagName = tagName.ToLower();
            switch (tagName)
            {
                case "form": return "HtmlForm";
                case "a": return "HtmlAnchor";
                case "button": return "HtmlButton";
                case "head": return "HtmlHead";
                case "img": return "HtmlImage";
                case "meta": return "HtmlMeta";
                case "select": return "HtmlSelect";
                case "table": return "HtmlTable";
                case "td": 
                case "th": return "HtmlTableCell"; 
                case "tr": return "HtmlTableRow"; 
                case "textarea": return "HtmlTextArea"; 
                case "title": return "HtmlTitle";
                case "input": return GetHtmlInputControlSimpleTypeName(type);
                default: return "HtmlGenericControl";
            }            
        }

        /// <summary>
        /// Compares the lowercased name with input, so INPUT and Input both count. A null control
        /// or an empty name returns false.
        /// </summary>
        public static bool IsInputControl(HtmlElement control)
        {
            if(control == null || string.IsNullOrEmpty(control.Name))
                return false;

            return control.Name.ToLower() == "input";
        }
    }
}
