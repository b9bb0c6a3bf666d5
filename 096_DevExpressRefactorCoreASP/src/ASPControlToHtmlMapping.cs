/*
 * Maps an ASP.NET server control tag name such as "asp:TextBox" to the name of the HTML element
 * this code pairs it with. The single static method matches the name without regard to case and
 * returns a fixed element name for each known control. Empty or null input gives an empty string,
 * and an unknown name is returned unchanged.
 */
using System;
namespace DevExpress.Refactor.Core.ASP {
    public class ASPControlToHtmlMapping {
        public static string GetHtmlType(string aspControlType) {
            // Null is caught here without an exception, because the string equality operator
            // compares null with string.Empty as false before the null test runs.
            if(aspControlType == string.Empty || aspControlType == null)
                return string.Empty;
            // Lowercasing makes the match ignore case: "ASP:Button" becomes "asp:button" and
            // returns "input".
            switch(aspControlType.ToLower()) {
                case "asp:adrotator":
                case "asp:hyperlink":
                case "asp:linkbutton":
                case "asp:loginstatus":
                    return "a";
                case "asp:multiview":
                case "asp:panel":
                case "asp:reportviewer":
                case "asp:validationsummary":
                case "asp:treeview":
                    return "div";
                case "asp:image":
                case "asp:imagemap":
                    return "img";
                case "asp:button":
                case "asp:checkbox":
                case "asp:checkboxlist":
                case "asp:fileupload":
                case "asp:imagebutton":
                case "asp:radiobutton":
                case "asp:textbox":
                    // Every control in this group gives the bare "input" name, with no type
                    // attribute, so a button and a text box look the same to the caller.
                    return "input";
                case "asp:dropdownlist":
                case "asp:listbox":
                    return "select";
                case "asp:label":
                case "asp:placeholder":
                case "asp:requiredfieldvalidator":
                case "asp:rangevalidator":
                case "asp:regularexpressionvalidator":
                case "asp:comparevalidator":
                case "asp:customvalidator":
                case "asp:sitemappath":
                case "asp:loginname":
                    return "span";
                case "asp:calendar":
                case "asp:radiobuttonlist":
                case "asp:table":
                case "asp:wizard":
                case "asp:gridview":
                case "asp:datalist":
                case "asp:detailsview":
                case "asp:formview":
                case "asp:menu":
                case "asp:login":
                case "asp:passwordrecovery":
                case "asp:createuserwizard":
                case "asp:changepassword":
                case "asp:webpartzone":
                    return "table";
                case "asp:bulletedlist":
                    return "ul";
                default:
                    // The input comes back in its original casing, not lowercased, so "ASP:Foo"
                    // returns "ASP:Foo" and a plain tag such as "div" passes through as it is.
                    return aspControlType;
            }
        }
    }
}
