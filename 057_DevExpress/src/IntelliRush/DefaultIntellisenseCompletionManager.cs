/*
 * Classifies IntelliSense completion entries into CompletionType values and reads their
 * descriptions without letting errors escape. The public GetCompletionType first checks a
 * "CompletionType" property for variable initializers. It then reads the entry's icon automation
 * text and picks one of four private tables: by language for XAML and HTML, and otherwise by
 * whether the completion object's runtime type is the editor's shim type (numeric codes) or not
 * (name prefixes). Text that no table lists yields Unknown, and no state is kept between calls.
 */
using System;
using Microsoft.VisualStudio.Language.Intellisense;
using DevExpress.IntelliRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.IntelliRush {
    public class DefaultIntellisenseCompletionManager : IIntellisenseCompletionManager {
        /// <summary>
        /// Compares the runtime type's full name as text, so a completion of any other type, a
        /// subclass included, gives false.
        /// </summary>
        bool IsNativeIntellisense(Completion completion) {
            if (completion == null)
                return false;
            return completion.GetType().FullName == "Microsoft.VisualStudio.Editor.Implementation.ShimCompletion";
        }
        /// <summary>
        /// Maps the HTML editor's icon text by exact match. Both "14" and "18" give Snippet, and
        /// any text not listed, such as "5", stays Unknown.
        /// </summary>
        CompletionType GetCompletionTypeForHtml(string typeString) {
            CompletionType result=CompletionType.Unknown;
            switch (typeString) {
                case "3":
                    result = CompletionType.Class;
                    break;
                case "8":
                    result = CompletionType.Field;
                    break;
                case "2":
                    result = CompletionType.Event;
                    break;
                case "14":
                case "18":
                    result = CompletionType.Snippet;
                    break;
            }
            return result;
        }
        /// <summary>
        /// Maps XAML icon text by exact match, using the codes named in the inline comments.
        /// NamedProperty shares Property with plain properties, and a code such as "2" falls
        /// through to Unknown.
        /// </summary>
        CompletionType GetCompletionTypeForXaml(string typeString) {
            CompletionType result = CompletionType.Unknown;
            switch (typeString) {
                case "0": //Element
                    result = CompletionType.Class;
                    break;
                case "1": //Property
                case "13": //NamedProperty
                    result = CompletionType.Property;
                    break;
                case "4": //NamespaceDeclaration
                    result = CompletionType.Namespace;
                    break;
                case "5": //Event
                    result = CompletionType.Event;
                    break;
                default: break;
            }
            return result;
        }
        /// <summary>
        /// Maps textual icon names by prefix, tested top to bottom so the first matching prefix
        /// wins; for example, "MethodPublic" gives Method. The caller has already rejected null and
        /// empty text.
        /// </summary>
        CompletionType GetCompletionTypeForRoslyn(string typeString) {
            CompletionType result = CompletionType.Unknown;
            if (typeString.StartsWith("Namespace"))
                result = CompletionType.Namespace;
            else if (typeString.StartsWith("Class"))
                result = CompletionType.Class;
            else if (typeString.StartsWith("Struct"))
                result = CompletionType.Struct;
            else if (typeString.StartsWith("Interface"))
                result = CompletionType.Interface;
            else if (typeString.StartsWith("Enum"))
                result = CompletionType.Enum;
            else if (typeString.StartsWith("Delegate"))
                result = CompletionType.Delegate;
            else if (typeString.StartsWith("Method"))
                result = CompletionType.Method;
            else if (typeString.StartsWith("ExtensionMethod"))
                result = CompletionType.ExtensionMethod;
            else if (typeString.StartsWith("Event"))
                result = CompletionType.Event;
            else if (typeString.StartsWith("Property"))
                result = CompletionType.Property;
            else if (typeString.StartsWith("Field"))
                result = CompletionType.Field;
            else if (typeString == "Parameter" || typeString=="Local")
                result = CompletionType.Variable;
            else if (typeString.StartsWith("Snippet"))
                result = CompletionType.Snippet;
            return result;
        }
        /// <summary>
        /// Maps numeric icon text by exact match. Most kinds take a run of five consecutive codes,
        /// for example "72" to "76" for Method. ExtensionMethod takes three codes, and Namespace,
        /// Variable and Snippet take one each. Two separate runs, "6" to "10" and "42" to "46",
        /// both give Field.
        /// </summary>
        CompletionType GetCompletionType(string typeString) {
            CompletionType result = CompletionType.Unknown;
            switch (typeString) {
                case "90":  // Namespace
                    result = CompletionType.Namespace;
                    break;
                case "0":   // Class
                case "1":
                case "2":
                case "3":
                case "4":
                    result = CompletionType.Class;
                    break;
                case "108":
                case "109":
                case "110":
                case "111":
                case "112":
                    result = CompletionType.Struct;
                    break;
                case "48":
                case "49":
                case "50":
                case "51":
                case "52":
                    result = CompletionType.Interface;
                    break;
                case "18":
                case "19":
                case "20":
                case "21":
                case "22":
                    result = CompletionType.Enum;
                    break;
                case "12":
                case "13":
                case "14":
                case "15":
                case "16":
                    result = CompletionType.Delegate;
                    break;
                case "72":
                case "73":
                case "74":
                case "75":
                case "76":
                    result = CompletionType.Method;
                    break;
                case "220":
                case "221":
                case "222":
                    result = CompletionType.ExtensionMethod;
                    break;
                case "102":
                case "103":
                case "104":
                case "105":
                case "106":
                    result = CompletionType.Property;
                    break;
                case "42":
                case "43":
                case "44":
                case "45":
                case "46":
                    result = CompletionType.Field;
                    break;
                case "6":
                case "7":
                case "8":
                case "9":
                case "10":
                    result = CompletionType.Field;
                    break;
                case "30":
                case "31":
                case "32":
                case "33":
                case "34":
                    result = CompletionType.Event;
                    break;
                case "138":
                    result = CompletionType.Variable;
                    break;
                case "205":
                    result = CompletionType.Snippet;
                    break;
            }
            return result;
        }

        /// <summary>
        /// A null completion gives Unknown before any property is read.
        /// </summary>
        public CompletionType GetCompletionType(Completion completion, string language) {
            if (completion == null)
                return CompletionType.Unknown;

            string nameProp;
            // The variable-initializers check runs before the icon text is read, so such an entry
            // is classified even when its icon text is empty. A failed lookup or any other
            // property value falls through to the icon tables.
            if (completion.Properties.TryGetProperty("CompletionType", out nameProp))
                if (nameProp == "Variable Initializers")
                    return CompletionType.VariableInitializers;

            CompletionType result = CompletionType.Unknown;
            string iconAutomationText = completion.IconAutomationText;

            // Null or empty icon text stops here with Unknown, so the prefix checks below never
            // run on null.
            if (string.IsNullOrEmpty(iconAutomationText))
                return result;

            // Language names are compared exactly and case-sensitively, so "xaml" would go on to
            // the native or prefix tables instead.
            if (language == "XAML") {
                result = GetCompletionTypeForXaml(iconAutomationText);
                return result;
            }

            if (language == "HTML") {
                result = GetCompletionTypeForHtml(iconAutomationText);
                return result;
            }
            // For every other language, the choice depends on the object's type rather than the
            // language: the shim type uses the numeric table and anything else uses the prefix
            // table.
            if(IsNativeIntellisense(completion))
                result = GetCompletionType(iconAutomationText);
            else//Roslyn
                result = GetCompletionTypeForRoslyn(iconAutomationText);
            return result;
        }
        public string GetCompletionDescription(Completion completion) {
            if (completion == null)
                return string.Empty;
            // If the Description getter throws, the exception is logged and an empty string is
            // returned, the same result as for a null completion.
            try {
                return completion.Description;
            } catch (Exception ex) {
                LogBase<Log>.SendException(ex);
                return string.Empty;
            }
        }
    }
}
