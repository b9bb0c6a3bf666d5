/*
 * Reads language-specific code-style and formatting settings from Visual Studio. Most readers go
 * through the DTE "TextEditor" property pages named "<language>-Specific", and the XAML readers
 * use the "XAML" page or the settings manager. Boolean style options may be stored as int, bool,
 * or an XML string with a Value attribute, and TryGetBoolXmlOptions accepts all three. Public
 * getters try newer option names before older ones, then fall back to fixed defaults. Read
 * failures are swallowed and never reach the caller.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CodeStyle.Options;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio.Settings;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Xml;

namespace DevExpress.CodeRush.VisualStudio.Services
{
    [Export(typeof(DevExpress.CodeRush.Services.ILanguageSpecificSettingsService))]
    class VSLanguageSpecificSettingsService : DevExpress.CodeRush.Services.ILanguageSpecificSettingsService
    {
        private const string QuotationMarkStyleOptionName = "Microsoft.VisualStudio.TextEditor.Xaml.Formatting.QuoteStyle";

        [Import]
        public IVsServices VsServices { get; set; }

        /// <summary>
        /// Maps "C#" to "CSharp" and "Visual Basic" to "Basic". Any other language gives an empty
        /// string, which produces the page name "-Specific".
        /// </summary>
        private string CorrectLanguage(string language)
        {
            switch (language)
            {
                case "C#":
                    return "CSharp";
                case "Visual Basic":
                    return "Basic";
            }
            return string.Empty;
        }

        /// <summary>
        /// An int is read as true when nonzero, and a bool is used as is. A string is parsed as XML
        /// and its root's Value attribute is passed to bool.TryParse. For example, an element with
        /// Value="True" gives true. A null value, any other type, a plain non-XML string or an
        /// unparsable Value returns false with optionValue false.
        /// </summary>
        private bool TryGetBoolXmlOptions(string language, string optionsName, out bool optionValue)
        {
            optionValue = false;

            object value = GetLanguageSpecificOptionValue(language, optionsName);
            if (!(value is string))
            {
                if (value is int)
                {
                    optionValue = (int)value != 0;
                    return true;
                }
                if (value is bool)
                {
                    optionValue = (bool)value;
                    return true;
                }
                return false;
            }

            string xml = GetStringValueFromXml(value.ToString());
            if (string.IsNullOrEmpty(xml))
                return false;
            return bool.TryParse(xml, out optionValue);
        }

        private string GetStringValueFromXml(string xml)
        {
            var doc = new XmlDocument();
            // With no resolver, the XML is loaded without resolving external resources. Any load
            // error, or a root without a Value attribute, yields an empty string.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(xml.ToString());
                var attr = doc.DocumentElement.Attributes["Value"];

                if (attr == null)
                    return string.Empty;

                return attr.Value ?? string.Empty;
            }
            catch { }
            return string.Empty;
        }


        private object GetLanguageSpecificOptionValue(string language, string optionName)
        {
            if (VsServices == null)
                return null;

            var dte = VsServices.DTE;
            if (dte == null)
                return null;

            string correctedLanguage = CorrectLanguage(language);
            try
            {
                // Properties are scanned in order, and the value of the first one whose name
                // matches exactly is returned. An exception, such as an unknown page name, returns
                // null.
                var properties = dte.get_Properties("TextEditor", string.Format("{0}-Specific", correctedLanguage));
                if (properties == null)
                    return null;
                foreach (EnvDTE.Property property in properties)
                {
                    if (property == null || string.IsNullOrEmpty(property.Name))
                        continue;
                    if (property.Name == optionName)
                        return property.Value;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Whichever of the two option names comes first in the enumeration wins. The first is read
        /// as a bool, and the second counts as true only when it equals 1. If a value has another
        /// runtime type, the cast throws and false is returned, as it is when neither name is
        /// present.
        /// </summary>
        public bool GetPlaceSystemReferencesFirstValue(string language)
        {
            try
            {
                if (VsServices == null)
                    return false;

                var dte = VsServices.DTE;
                if (dte == null)
                    return false;

                string correctedLanguage = CorrectLanguage(language);
                var properties = dte.get_Properties("TextEditor", string.Format("{0}-Specific", correctedLanguage));
                if (properties == null)
                    return false;
                foreach (EnvDTE.Property property in properties)
                {
                    if (property == null || string.IsNullOrEmpty(property.Name))
                        continue;
                    if (property.Name == "Option_PlaceSystemNamespaceFirst")
                        return (bool)property.Value;
                    if (property.Name == "SortUsings_PlaceSystemFirst")
                        return (int)property.Value == 1;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Every failure, including a missing service provider, returns Double.
        /// </summary>
        public CodeRush.Services.QuotationMarkStyle GetXamlQuotationMarkStyle()
        {
            try
            {
                var serviceProvider = VsServices.GetVisualStudioServiceProvider();
                if (serviceProvider == null)
                    return CodeRush.Services.QuotationMarkStyle.Double;

                ISettingsManager settingsManager = serviceProvider.GetService(typeof(SVsSettingsPersistenceManager)) as ISettingsManager;
                if (settingsManager == null)
                    return CodeRush.Services.QuotationMarkStyle.Double;

                // If the stored setting is absent, GetValueOrDefault returns Double. Unlike the
                // DTE-based readers, this method logs exceptions before returning the default.
                return settingsManager.GetValueOrDefault(QuotationMarkStyleOptionName, CodeRush.Services.QuotationMarkStyle.Double);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
            return CodeRush.Services.QuotationMarkStyle.Double;
        }

        /// <summary>
        /// Each output stays null unless its property is found. An exception from Convert ends the
        /// loop, so properties read earlier keep their values and the rest stay null.
        /// </summary>
        public void GetXamlTabIndentProperties(out int? tabSize, out int? indentSize, out bool? useTab)
        {
            tabSize = null;
            indentSize = null;
            useTab = null;

            try
            {
                if (VsServices == null)
                    return;

                var dte = VsServices.DTE;
                if (dte == null)
                    return;

                var properties = dte.get_Properties("TextEditor", "XAML");
                if (properties == null)
                    return;
                foreach (EnvDTE.Property property in properties)
                {
                    if (property == null || string.IsNullOrEmpty(property.Name))
                        continue;

                    if (property.Name == "TabSize")
                        tabSize = Convert.ToInt32(property.Value);
                    if (property.Name == "IndentSize")
                        indentSize = Convert.ToInt32(property.Value);
                    if (property.Name == "InsertTabs")
                        useTab = Convert.ToBoolean(property.Value);
                }
            }
            catch { }
        }

        /// <summary>
        /// When all three implicit-type options can be read, Inline is returned only if all three
        /// are false. For example, false, false, true gives Full. If any of them is missing, the
        /// &amp;&amp; stops there and the older Style_UseVarWhenDeclaringLocals is read instead:
        /// false gives Inline, while true or missing gives Full.
        /// </summary>
        public LocalDeclarationStyle GetLocalDeclarationStyle(string language)
        {
            bool useImplicitTypeWhereApparent;
            bool useImplicitTypeForIntrinsicTypes;
            bool useImplicitTypeWherePossible;
            if (TryGetBoolXmlOptions(language, "Style_UseImplicitTypeWhereApparent", out useImplicitTypeWhereApparent) &&
                TryGetBoolXmlOptions(language, "Style_UseImplicitTypeForIntrinsicTypes", out useImplicitTypeForIntrinsicTypes) &&
                TryGetBoolXmlOptions(language, "Style_UseImplicitTypeWherePossible", out useImplicitTypeWherePossible))
            {
                if (!useImplicitTypeWhereApparent && !useImplicitTypeForIntrinsicTypes && !useImplicitTypeWherePossible)
                    return LocalDeclarationStyle.Inline;
            }
            else
            {
                bool useVarWhenDeclaringLocals;
                if (TryGetBoolXmlOptions(language, "Style_UseVarWhenDeclaringLocals", out useVarWhenDeclaringLocals))
                {
                    if (!useVarWhenDeclaringLocals)
                        return LocalDeclarationStyle.Inline;
                }
            }
            return LocalDeclarationStyle.Full;
        }

        public bool GetQualifyAccess(string language, DevExpress.CodeRush.Services.AccessKind accessKind)
        {
            // An AccessKind outside the four cases leaves the name empty, and the method returns
            // false.
            string optionName = string.Empty;
            switch (accessKind)
            {
                case CodeRush.Services.AccessKind.Field:
                    optionName = "Style_QualifyFieldAccess";
                    break;
                case CodeRush.Services.AccessKind.Property:
                    optionName = "Style_QualifyPropertyAccess";
                    break;
                case CodeRush.Services.AccessKind.Method:
                    optionName = "Style_QualifyMethodAccess";
                    break;
                case CodeRush.Services.AccessKind.Event:
                    optionName = "Style_QualifyEventAccess";
                    break;
            }

            if (string.IsNullOrEmpty(optionName))
                return false;

            // The member-specific option is tried first, then the general this/Me qualification
            // option; if neither can be read, qualification is off.
            bool qualifyAccess;
            if (!TryGetBoolXmlOptions(language, optionName, out qualifyAccess))
                if (!TryGetBoolXmlOptions(language, "Style_QualifyMemberAccessWithThisOrMe", out qualifyAccess))
                    return false;
            return qualifyAccess;
        }

        public bool UseKeywordForTypeReferences(string language)
        {
            bool useKeyword;
            // The _CodeStyle option name is tried before the plain one. When neither can be read,
            // the keyword is preferred.
            if (TryGetBoolXmlOptions(language, "Style_PreferIntrinsicPredefinedTypeKeywordInDeclaration_CodeStyle", out useKeyword))
                return useKeyword;
            if (TryGetBoolXmlOptions(language, "Style_PreferIntrinsicPredefinedTypeKeywordInDeclaration", out useKeyword))
                return useKeyword;
            return true;
        }

        public bool UseKeywordForStatic(string language)
        {
            bool useKeyword;
            // Same lookup order and default of true as UseKeywordForTypeReferences, but for
            // member-access options.
            if (TryGetBoolXmlOptions(language, "Style_PreferIntrinsicPredefinedTypeKeywordInMemberAccess_CodeStyle", out useKeyword))
                return useKeyword;
            if (TryGetBoolXmlOptions(language, "Style_PreferIntrinsicPredefinedTypeKeywordInMemberAccess", out useKeyword))
                return useKeyword;
            return true;
        }
    }
}
